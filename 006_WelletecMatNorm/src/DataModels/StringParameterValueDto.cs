using System.Text.Json.Serialization;
using Welletec.Extensions;

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// Объект, содержащий информацию о значении параметра вычислений
/// имеющего строковый тип.
/// </summary>
public class StringParameterValueDto : ParameterValueDto
{
    /// <summary>
    /// Текущее значение параметра вычислений.
    /// </summary>
    public string Value { get; set; } = string.Empty;

    /// <summary>
    /// Возвращает или задает ограничения на значения 
    /// параметра вычислений.
    /// </summary>
    public new StringParameterValueRestrictionsDto? Restrictions
    {
        // The cast throws InvalidCastException if the base property holds restrictions of another
        // kind; null passes through unchanged.
        get => (StringParameterValueRestrictionsDto?)base.Restrictions;
        set => base.Restrictions = value;
    }

    /// <summary>
    /// Конструктор.
    /// </summary>
    public StringParameterValueDto()
    {
        // The property initializer runs before this body, so Value is already empty rather than
        // null.
        this.Type = ParameterValueType.String;
    }

    /// <summary>
    /// Создает копию текущего экземпляра и возвращает её.
    /// </summary>
    /// <returns>Созданный экземпляр класса.</returns>
    public override StringParameterValueDto Clone()
    {
        // Shared members come from ParameterValueDto.Clone<T>; Value is an immutable string, so
        // assigning it is enough.
        StringParameterValueDto clone = this.Clone<StringParameterValueDto>();
        clone.Value = Value;
        // The copy gets its own restrictions with a new AllowableValues list; null stays null.
        clone.Restrictions = Restrictions?.Clone();
        return clone;
    }
}
