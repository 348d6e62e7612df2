using Welletec.Calculations.UI.DataModels;
using Welletec.Calculations.Web;

namespace Welletec.Calculations.UI;

/// <summary>
/// Модель представления ограничения
/// на допустимые значения параметра <br/>
/// Не потокобезопасен
/// </summary>
abstract class ValueRestrictionsViewModel<T> : ViewModelBase where T : ParameterValueRestrictions
{
    #region Fields

    /// <summary>
    /// Данные
    /// </summary>
    private object? _Data;

    #endregion

    #region Constructors protected

    /// <summary>
    /// Создаёт объект
    /// </summary>
    /// <param name="restrictions">Ограничения на значения параметра</param>
    protected ValueRestrictionsViewModel(ParameterValueRestrictions? restrictions)
    {
        // A null argument is rejected here, yet a restrictions object of the wrong subtype is
        // accepted and leaves Restrictions null.
        ArgumentNullException.ThrowIfNull(restrictions);

        // Subclasses are expected to put their own allowed types in place of this empty set.
        AvailableTypes = Array.Empty<AllowableValuesType>();
        Restrictions = restrictions as T;
    }

    #endregion

    #region Properties public

    /// <summary>
    /// Возможные значения типа ограничений
    /// </summary>
    public IEnumerable<AllowableValuesType> AvailableTypes { get; protected set; }

    /// <summary>
    /// Получает или задаёт тип ограничений
    /// </summary>
    public virtual AllowableValuesType Type
    {
        get => GetRestrictionType();
        set
        {
            // Assigning the same type does nothing, so the cached data model survives.
            if (Type == value) return;
            SetRestrictionType(value);
            // Dropping the cache makes the next read of Data build a model for the new type.
            _Data = null;

            // Data is announced as well, so the bindings fetch the rebuilt model.
            OnPropertyChanged(nameof(Type));
            OnPropertyChanged(nameof(Data));
        }
    }

    /// <summary>
    /// Получает данные Ограничений
    /// </summary>
    public virtual object Data => _Data ??= CreateDataViewModel();

    /// <summary>
    /// Получает ограничения, когда тип ограничений соответствует типу параметра <br/>
    /// Иначе <see langword="null"/>
    /// </summary>
    public T? Restrictions { get; }
    #endregion

    #region Methods protected

    /// <summary>
    /// Создаёт модель представления данных ограничений
    /// </summary>
    protected abstract object CreateDataViewModel();

    /// <summary>
    /// Возвращает тип ограничений
    /// </summary>
    protected abstract AllowableValuesType GetRestrictionType();

    /// <summary>
    /// Задаёт тип ограничений
    /// </summary>
    protected abstract void SetRestrictionType(AllowableValuesType value);
    #endregion
}
