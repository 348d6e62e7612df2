/*
 * Edits one calculation parameter, writing each change straight into its ParameterDto. Designation
 * and Name are validated as they are set, against the other parameters passed to the constructor.
 * Changing the value type or source type replaces the value source view model. That new source is
 * initialized at once only if InitializeAsync has already completed. SaveAsync copies value
 * restrictions into the record and then creates or updates it through the directory. Server
 * validation errors are turned into property errors.
 */
using System.Text.RegularExpressions;
using Avalonia;
using Welletec.Avalonia.Dialogs;
using Welletec.Avalonia.Extensions;
using Welletec.Calculations.Web;
using Welletec.Calculations.Web.DataModels;
using Welletec.Collections;
using Serilog;

namespace Welletec.Calculations.UI;

internal class ParameterViewModel : StatefulViewModelBase
{
    /// <summary>
    /// Allows optional leading underscores, then at least one Latin letter, then letters, digits or
    /// underscores: "_x1" and "Rate_2" pass, while "1x" and "__" fail because a letter must come
    /// before any digit.
    /// </summary>
    private static readonly Regex _ParameterDesignationCheckRegex = new(@"^[_]*[A-Za-z]+[A-Za-z_0-9]*$", RegexOptions.Compiled | RegexOptions.Singleline);

    private readonly List<string> _ProhibitedDesignations;
    private readonly List<ParameterDto> _CalculationParameters;
    private readonly ExecutionContext _ExecutionContext;
    private readonly ILogger _Logger;

    private ParameterValueSourceViewModel _ValueSource;

    /// <summary>
    /// Получает список типов источников значения параметра, которые можно использовать в рамках текущей версии ПО.
    /// </summary>
    public List<ValueSourceType> AllowedValueSourceType { get; } = Enum.GetValues<ValueSourceType>()
         .Where(vsType => vsType != ValueSourceType.Calculation
                       && vsType != ValueSourceType.CalculationsSet)
         .ToList();

    public ParameterViewModel(ParameterDto dataSource, List<ParameterDto> existingParameters, ExecutionContext executionContext)
    {
        // The record is held by reference, so every setter edits the same object that SaveAsync
        // later sends.
        DataSource = dataSource;

        // Запрещённые для использования записанные ниже обозначения могут использовать только сам параметр,
        // поэтому сразу же исключаем его записанное обозначение.
        _ProhibitedDesignations = existingParameters
            .Where(item => item.Id != dataSource.Id)
            .Select(item => item.Designation)
            .ToList();

        // Holds the parameters of the same calculation, possibly including this one;
        // GetDefaultParameterOrderStep excludes it by Id.
        _CalculationParameters = existingParameters
            .Where(item => item.CalculationId == dataSource.CalculationId)
            .ToList();

        _ExecutionContext = executionContext;

        _Logger = Log.ForContext<ParameterViewModel>();
        Tables = new SortedObservableCollection<TableListItemViewModel>(new TableListItemViewModelComparer());
        // The value source view model is built here but not initialized; InitializeAsync does
        // that.
        _ValueSource = BuildParameterValueSource();
    }

    public ParameterDto DataSource { get; }

    public string Designation
    {
        get => DataSource.Designation;
        set
        {
            // Validation runs only when SetField reports a change, and clearing first means each
            // assignment leaves at most one Designation error, checked in the order empty, format,
            // duplicate.
            if (SetField(val => DataSource.Designation = val, DataSource.Designation, value))
            {
                ClearValidationErrors(nameof(Designation));
                if (string.IsNullOrEmpty(Designation))
                {
                    AddValidationError(nameof(Designation), Welletec.Resources.ValueRequired);
                    return;
                }

                if (!_ParameterDesignationCheckRegex.IsMatch(Designation))
                {
                    AddValidationError(nameof(Designation), Welletec.Resources.ValueHasIncorrectFormat);
                    return;
                }

                // The duplicate check ignores case, so "rate" is rejected when another parameter
                // already uses "Rate".
                if (_ProhibitedDesignations.Any(item => item.Equals(Designation, StringComparison.InvariantCultureIgnoreCase)))
                {
                    AddValidationError(nameof(Designation), Resources.ParameterDesignationAlreadyInUse);
                    return;
                }
            }
        }
    }

    public string Name
    {
        get => DataSource.Name;
        set
        {
            if (SetField(val => DataSource.Name = val, DataSource.Name, value))
            {
                ClearValidationErrors(nameof(Name));
                if (String.IsNullOrEmpty(DataSource.Name))
                {
                    AddValidationError(nameof(Name), Welletec.Resources.ValueRequired);
                }
            }
        }
    }

    public ParameterValueType ValueType
    {
        get => DataSource.ValueType;
        set
        {
            if (SetField(val => DataSource.ValueType = val, DataSource.ValueType, value))
            {
                OnPropertyChanged(nameof(ValueType));
                // The source view model is rebuilt without awaiting, so initialization of the new
                // source may still be running when the setter returns.
                _ = RebuildParameterValueSource();
            }
        }
    }

    public ValueSourceType ValueSourceType
    {
        get => DataSource.ValueSource.Type;
        set
        {
            // Each listed type gets a new empty source record, discarding the previous source's
            // settings; any other value leaves the record unchanged but still notifies and
            // rebuilds.
            switch (value)
            {
                case ValueSourceType.Guide:
                    DataSource.ValueSource = new GuideValueSourceDto();
                    break;
                case ValueSourceType.User:
                    DataSource.ValueSource = new UserValueSourceDto();
                    break;
                case ValueSourceType.Table:
                    DataSource.ValueSource = new TableValueSourceDto();
                    // Table sources force the String value type, and CanChangeValueType turns
                    // false for them.
                    DataSource.ValueType = ParameterValueType.String;
                    OnPropertyChanged(nameof(ValueType));
                    break;
                case ValueSourceType.Expression:
                    DataSource.ValueSource = new ExpressionValueSourceDto();
                    break;
            }
            OnPropertyChanged(nameof(ValueSourceType));
            OnPropertyChanged(nameof(CanChangeValueType));
            _ = RebuildParameterValueSource();
        }
    }

    public ParameterValueSourceViewModel ValueSource
    {
        get => _ValueSource;
        private set => SetField(ref _ValueSource, value);
    }

    public string Description
    {
        get => DataSource.Description;
        set => SetField(val => DataSource.Description = val, DataSource.Description, value);
    }

    public int OrderStep
    {
        get => DataSource.OrderStep;
        set => SetField(val => DataSource.OrderStep = val, DataSource.OrderStep, value);
    }

    public bool IsVisible
    {
        get => DataSource.IsVisible;
        set => SetField(val => DataSource.IsVisible = val, DataSource.IsVisible, value);
    }

    /// <summary>
    /// Можно ли изменить тип параметра без пересоздания параметра. (У созданных параметров нельзя изменить тип.)
    /// </summary>
    public bool CanChangeType => DataSource.Id == Guid.Empty;

    /// <summary>
    /// Можно ли изменить <see cref="ValueType"/> параметра.
    /// У параметров-элементов таблиц всегда <see cref="ParameterValueType.String"/>, потому
    /// что пока мы не можем задать элементам таблиц тип <see cref="ParameterValueType.Double"/>.
    /// </summary>
    public bool CanChangeValueType => DataSource.ValueSource.Type != ValueSourceType.Table;

    public SortedObservableCollection<TableListItemViewModel> Tables { get; }

    public async Task InitializeAsync(CancellationToken cancellationToken)
    {
        // Initializes whichever source view model is current, including one rebuilt before this
        // call. Only then does State become Normal, so later rebuilds initialize their sources
        // immediately.
        await _ValueSource.InitializeAsync(cancellationToken);
        State = ViewModelState.Normal;
    }

    #region Методы сохранения параметра

    public async Task<bool> SaveAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            // Restrictions edited in the user source view model are copied into AllowableValues
            // before sending; when none are set, the list is cleared.
            if (ValueSource is UserParameterValueSourceViewModel userValueSource)
            {
                if (userValueSource.Restrictions is DoubleValueRestrictionsViewModel doubleRestrictions
                    && doubleRestrictions.Restrictions != null)
                {
                    (DataSource.ValueSource as UserValueSourceDto)!.AllowableValues = doubleRestrictions.Restrictions.ToDataModel().Data;
                }
                else if (userValueSource.Restrictions is StringValueRestrictionsViewModel stringRestrictions
                         && stringRestrictions.Restrictions != null)
                {
                    (DataSource.ValueSource as UserValueSourceDto)!.AllowableValues = stringRestrictions.Restrictions.ToDataModel().Data;
                }
                else if (userValueSource.Restrictions is BooleanValueRestrictionsViewModel booleanRestrictions
                         && booleanRestrictions.Restrictions != null)
                {
                    (DataSource.ValueSource as UserValueSourceDto)!.AllowableValues = booleanRestrictions.Restrictions.ToDataModel().Data;
                }
                else
                {
                    (DataSource.ValueSource as UserValueSourceDto)!.AllowableValues.Clear();
                }
            }
            // An empty Id marks an unsaved parameter, which gets a default display index and is
            // created; otherwise the existing record is updated.
            if (DataSource.Id == Guid.Empty)
            {
                DataSource.OrderStep = GetDefaultParameterOrderStep();
                await _ExecutionContext.Directory.Parameters.CreateAsync(DataSource, cancellationToken);
            }
            else
            {
                await _ExecutionContext.Directory.Parameters.UpdateAsync(DataSource, cancellationToken);
            }

            return true;
        }
        catch (ValidationException ex)
        {
            if (DataSource.Id == Guid.Empty)
            {
                _Logger.Warning(ex, "Не удалось выполнить валидацию при добавлении параметра {Name}", DataSource.Name);
            }
            else
            {
                _Logger.Warning(ex, "Не удалось выполнить валидацию при обновлении параметра {Name}", DataSource.Name);
            }

            // Each message of each field error is added under that field's key; a validation
            // failure without field errors is shown in a dialog instead.
            if (ex.Errors != null && ex.Errors.Count > 0)
            {
                using (var errors = ex.Errors.GetEnumerator())
                {
                    while (errors.MoveNext())
                    {
                        var error = errors.Current;

                        error.Value.ToList().ForEach(item =>
                        {
                            AddValidationError(error.Key, item);
                        });
                    }
                }
            }
            else
            {
                // Posting lets SaveAsync return false without waiting for the dialog to close.
                global::Avalonia.Threading.Dispatcher.UIThread.Post(async () => await MessageDialog.ShowException(Application.Current.GetActiveWindow(), Resources.CalculationsDirectory, ex));
            }
        }
        catch (Exception ex)
        {
            if (DataSource.Id == Guid.Empty)
            {
                _Logger.Error(ex, "Не удалось добавить параметр {Name}", DataSource.Name);
            }
            else
            {
                _Logger.Error(ex, "Не удалось обновить параметр {Name}", DataSource.Name);
            }
            global::Avalonia.Threading.Dispatcher.UIThread.Post(async () => await MessageDialog.ShowException(Application.Current.GetActiveWindow(), Resources.CalculationsDirectory, ex));
        }
        // Reached only after a handled exception; a completed create or update returns true inside
        // the try.
        return false;
    }

    #endregion // Методы сохранения параметра

    #region Вспомогательные методы

    private async Task RebuildParameterValueSource(CancellationToken cancellationToken = default)
    {
        // ValueSource is replaced first; while the parameter is still Initializing, the new source
        // is left for InitializeAsync to initialize.
        ValueSource = BuildParameterValueSource();

        if (State == ViewModelState.Normal)
        {
            await ValueSource.InitializeAsync(cancellationToken);
        }
    }

    private ParameterValueSourceViewModel BuildParameterValueSource()
    {
        // The runtime type of the source record picks the view model subclass; any other record
        // falls back to the base class, whose initialization only sets Normal.
        switch (DataSource.ValueSource)
        {
            case GuideValueSourceDto guideValueSource:
                return new GuideParameterValueSourceViewModel(guideValueSource, this, _ExecutionContext);

            case UserValueSourceDto userValueSource:
                return new UserParameterValueSourceViewModel(userValueSource, this, _ExecutionContext);

            case TableValueSourceDto tableValueSource:
                return new TableParameterValueSourceViewModel(tableValueSource, this, _ExecutionContext);

            case ExpressionValueSourceDto expressionValueSource:
                return new CalculableParameterValueSourceViewModel(expressionValueSource, this, _ExecutionContext);

            default:
                return new ParameterValueSourceViewModel(DataSource.ValueSource, this, _ExecutionContext);
        }
    }

    /// <summary>
    /// Получает индекс отображения параметра по умолчанию.
    /// </summary>
    /// <returns>Индекс отображения параметра по умолчанию.</returns>
    private int GetDefaultParameterOrderStep()
    {
        // A new parameter gets 1 when no other parameter of the calculation shares its source
        // type. Otherwise it gets one past the largest OrderStep among those parameters, so steps
        // 3 and 7 give 8.
        if (_CalculationParameters.Count == 0)
        {
            return 1;
        }

        // Only the source type is compared, so parameters with other source types do not affect
        // the result.
        var parametersWithSameValueSourceType = _CalculationParameters
                .FindAll(item => item.ValueSource.Type == DataSource.ValueSource.Type
                              && item.Id != DataSource.Id);

        if (!parametersWithSameValueSourceType.Any())
        {
            return 1;
        }

        return parametersWithSameValueSourceType
                .OrderByDescending(param => param.OrderStep)
                .First()
                .OrderStep + 1;
    }

    #endregion // Вспомогательные методы
}
