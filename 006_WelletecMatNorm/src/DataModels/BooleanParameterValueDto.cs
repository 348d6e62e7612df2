using System.Threading.RateLimiting;
using Welletec.Extensions;

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// Объект,  содержащий информацию о значении параметра вычислений
/// имеющего логический тип.
/// </summary>
public class BooleanParameterValueDto : ParameterValueDto
{
    /// <summary>
    /// Текущее значение параметра вычислений.
    /// </summary>
    public bool Value { get; set; }

    /// <summary>
    /// Возвращает или задает ограничения на значения 
    /// параметра вычислений
    /// </summary>
    public new BooleanParameterValueRestrictionsDto? Restrictions
    {
        // The cast throws InvalidCastException if the base property holds restrictions of another
        // kind; null passes through unchanged.
        get => (BooleanParameterValueRestrictionsDto?)base.Restrictions;
        set => base.Restrictions = value;
    }

    /// <summary>
    /// Конструктор.
    /// </summary>
    public BooleanParameterValueDto()
    {
        // Sets the inherited kind tag so readers can tell this value holds a bool. Restrictions
        // stays null until it is assigned.
        this.Type = ParameterValueType.Boolean;
    }

    /// <summary>
    /// Создает копию текущего экземпляра и возвращает её.
    /// </summary>
    /// <returns>Созданный экземпляр класса.</returns>
    public override BooleanParameterValueDto Clone()
    {
        // This resolves to ParameterValueDto.Clone<T>, which copies the shared members but not
        // Restrictions, so Value and Restrictions are set below.
        BooleanParameterValueDto clone = this.Clone<BooleanParameterValueDto>();
        clone.Value = Value;
        // The copy gets its own restrictions with a new AllowableValues list; null stays null.
        clone.Restrictions = Restrictions?.Clone();
        return clone;
    }
}
