/*
 * Edits a value source whose parameter value is typed in by the user. The static table limits
 * which restriction kinds can be chosen for the owner parameter's value type: Double allows Empty,
 * Range and List, String allows Empty and List, and Boolean allows only Empty. A restriction
 * editor matching the value type is built at construction and rebuilt whenever the restriction
 * kind changes. A unit picked through the selection dialog is resolved via UnitsDirectory, shown
 * by its designation and passed to the double editor.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Welletec.Avalonia;
using Welletec.Avalonia.Dialogs;
using Welletec.Avalonia.Extensions;
using Welletec.Calculations.UI.DataModels;
using Welletec.Calculations.Web;
using Welletec.Measurements;
using Welletec.Measurements.AUI;
using Avalonia;
using Avalonia.Threading;

namespace Welletec.Calculations.UI;

/// <summary>
/// Модель представления пользовательского источника значения параметра
/// </summary>
class UserParameterValueSourceViewModel : ParameterValueSourceViewModel
{
    #region Fields

    /// <summary>
    /// Возможные ограничения и типы данных
    /// </summary>
    private static readonly IDictionary<ParameterValueType, IEnumerable<AllowableValuesType>> _AcceptableRestrictionsAndValueTypes =
        new Dictionary<ParameterValueType, IEnumerable<AllowableValuesType>>
        {
            {
                ParameterValueType.Double, new AllowableValuesType[]
                {
                    AllowableValuesType.Empty,
                    AllowableValuesType.Range,
                    AllowableValuesType.List
                }
            },
            {
                ParameterValueType.String, new AllowableValuesType[]
                {
                    AllowableValuesType.Empty,
                    AllowableValuesType.List
                }
            },
            {
                ParameterValueType.Boolean, new AllowableValuesType[]
                {
                    AllowableValuesType.Empty
                }
            },
        };

    /// <summary>
    /// Ограничения и ограничения и типы данных
    /// </summary>
    private ViewModelBase? _Restrictions;

    /// <summary>
    /// Детерминированная единица измерения объекта
    /// </summary>
    private Unit? _MeasurementUnit;

    /// <summary>
    /// Обозначение единицы измерения
    /// </summary>
    private string _MeasurementUnitDesignation;

    /// <summary>
    /// Команда выбора единицы измерения
    /// </summary>
    private readonly RelayCommand _SelectMeasurementUnitCommand;

    #endregion

    #region Constructors

    /// <summary>
    /// Создаёт объект
    /// </summary>
    /// <param name="owner">Модель представления параметра, к которому привязан источник значений</param>
    public UserParameterValueSourceViewModel(UserValueSourceDto dataSource, ParameterViewModel owner, ExecutionContext executionContext)
        : base(dataSource, owner, executionContext)
    {
        // The indexer throws KeyNotFoundException for an owner value type that the table does not
        // list, so construction requires Double, String or Boolean.
        ObservableCollection<AllowableValuesType> allowableValuesTypes = new ObservableCollection<AllowableValuesType>();
        foreach (AllowableValuesType item in _AcceptableRestrictionsAndValueTypes[Owner.ValueType].ToList())
            allowableValuesTypes.Add(item);
        AllowableValuesTypes = allowableValuesTypes;
        
        // The unit must be resolved before the restriction editor is created, because the double
        // editor receives _MeasurementUnit when it is built.
        _MeasurementUnit = GetMeasurementUnit(dataSource.MeasurementsUnitId);
        _MeasurementUnitDesignation = _MeasurementUnit?.Designation ?? string.Empty;

        _Restrictions = CreateRestrictionsViewModel();

        _SelectMeasurementUnitCommand = CreateCommand(async _ => await SelectMeasurementUnit(), _ => State == ViewModelState.Normal);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Возможные типы ограничений для вычисляемой величины
    /// </summary>
    public ObservableCollection<AllowableValuesType> AllowableValuesTypes { get; private set; }

    /// <summary>
    /// Получает или задаёт тип набора допустимых значений параметра, введённого пользователем
    /// </summary>
    public AllowableValuesType AllowableValuesType
    {
        // DataSource is cast to UserValueSourceDto on each access, so this view model relies on
        // the base class holding that DTO type.
        get => ((UserValueSourceDto)DataSource).AllowableValuesType;
        set
        {
            if (!SetField(val => ((UserValueSourceDto)DataSource).AllowableValuesType = val,
                ((UserValueSourceDto)DataSource).AllowableValuesType, value)) return;
            OnPropertyChanged(nameof(AllowableValuesType));
            // The editor is rebuilt so that it matches the new kind; choosing Empty leaves
            // Restrictions null.
            Restrictions = CreateRestrictionsViewModel();
        }
    }

    /// <summary>
    /// Модель представления ограничений и типов данных параметра, введённого пользователем
    /// </summary>
    public ViewModelBase? Restrictions
    {
        get => _Restrictions;
        // The private setter raises the change notification that swaps the editor shown in the
        // view.
        private set => SetField(ref _Restrictions, value);
    }

    /// <summary>
    /// Получает или задаёт составной детерминированный идентификатор единицы измерения
    /// </summary>
    public string? MeasurementsUnitId
    {
        get => ((UserValueSourceDto)DataSource).MeasurementsUnitId;
        set
        {
            // A null id is stored in the DTO as an empty string, which GetMeasurementUnit then
            // treats as no unit.
            if (!SetField(val => ((UserValueSourceDto)DataSource).MeasurementsUnitId = val ?? string.Empty,
                ((UserValueSourceDto)DataSource).MeasurementsUnitId, value)) return;

            _MeasurementUnit = GetMeasurementUnit(value);
            MeasurementUnitDesignation = _MeasurementUnit?.Designation ?? string.Empty;
            // Only the double editor works with units, so string and boolean editors are left
            // untouched when the unit changes.
            if(Restrictions is DoubleValueRestrictionsViewModel restrictions)
            {
                restrictions.MeasurementsUnit = _MeasurementUnit;
            }
        }
    }

    /// <summary>
    /// Получает или задаёт обозначение единицы измерения
    /// </summary>
    public string MeasurementUnitDesignation
    {
        get => _MeasurementUnitDesignation;
        set => SetField(val => _MeasurementUnitDesignation = val, _MeasurementUnitDesignation, value);
    }

    /// <summary>
    /// Команда выбора единицы измерения
    /// </summary>
    public ICommand SelectMeasurementUnitCommand => _SelectMeasurementUnitCommand;
    #endregion

    #region Tools

    /// <summary>
    /// Returns null for an empty id or when the unit directory has no natures loaded.
    /// </summary>
    private static Unit? GetMeasurementUnit(string? id)
    {
        if (string.IsNullOrEmpty(id)) return null;
        if (UnitsDirectory.Instance.Natures.Count == 0) return null;
        return UnitsDirectory.Instance.FindUnit(id);
    }

    private async Task SelectMeasurementUnit()
    {
        // With no natures loaded there are no units to offer, so the command does nothing.
        if (UnitsDirectory.Instance.Natures.Count == 0) return;

        var dlg = new MainWindow();
        try
        {
            // A false dialog result means the selection was cancelled and nothing changes.
            if (!await dlg.ShowDialog<bool>(Application.Current.GetActiveWindow()!)) return;

            // Assigning the id on the UI thread runs the setter's lookup, designation update and
            // editor update there.
            Dispatcher.UIThread.Post(() => MeasurementsUnitId = dlg.SelectedUnitId);
        }
        catch (Exception ex)
        {
            // Failures are shown in a dialog posted to the UI thread.
            Dispatcher.UIThread.Post(
                async () => await MessageDialog.ShowException(Application.Current.GetActiveWindow()!,
                Resources.CalculationsDirectory, ex));
        }
    }

    /// <summary>
    /// Создаёт модель представления ограничений параметра
    /// </summary>
    private ViewModelBase? CreateRestrictionsViewModel()
    {
        // Empty means there is no restriction editor. The same holds for DTOs of any other
        // type.
        if (AllowableValuesType == AllowableValuesType.Empty
            || DataSource is not UserValueSourceDto dataSource) return null;

        // Each branch wraps the current kind and the DTO's AllowableValues into a
        // ParameterValueRestriction for the editor that matches the owner's value type.
        if (Owner.ValueType == ParameterValueType.Double)
        {
            DataModels.ParameterValueRestriction valueRestriction = new DataModels.ParameterValueRestriction
            {
                Type = AllowableValuesType,
                Data = dataSource.AllowableValues
            };
            // The double editor also receives the resolved unit, which may be null.
            return new DoubleValueRestrictionsViewModel(new DoubleValueRestrictions(valueRestriction, _MeasurementUnit));
        }

        if (Owner.ValueType == ParameterValueType.String)
        {
            DataModels.ParameterValueRestriction valueRestriction = new DataModels.ParameterValueRestriction
            {
                Type = AllowableValuesType,
                Data = dataSource.AllowableValues
            };
            // String restrictions are built without a unit.
            return new StringValueRestrictionsViewModel(new StringValueRestrictions(valueRestriction));
        }

        if (Owner.ValueType == ParameterValueType.Boolean)
        {
            DataModels.ParameterValueRestriction valueRestriction = new DataModels.ParameterValueRestriction
            {
                Type = AllowableValuesType,
                Data = dataSource.AllowableValues
            };
            // Boolean restrictions are built without a unit.
            return new BooleanValueRestrictionsViewModel(new BooleanValueRestrictions(valueRestriction));
        }

        // Any other value type gets no editor.
        return null;
    }
    #endregion
}
