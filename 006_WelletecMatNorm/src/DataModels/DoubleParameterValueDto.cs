using System.Text.Json.Serialization;
using Welletec.Extensions;

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// Объект,  содержащий информацию о значении параметра вычислений
/// имеющего вещественный тип.
/// </summary>
public class DoubleParameterValueDto : ParameterValueDto
{
    /// <summary>
    /// Текущее значение параметра вычислений.
    /// </summary>
    public double Value { get; set; }

    /// <summary>
    /// Возвращает или задает ограничения на значения 
    /// параметра вычислений
    /// </summary>
    public new DoubleParameterValueRestrictionsDto? Restrictions
    {
        // The cast throws InvalidCastException if the base property holds restrictions of another
        // kind; null passes through unchanged.
        get => (DoubleParameterValueRestrictionsDto?)base.Restrictions;
        set => base.Restrictions = value;
    }

    /// <summary>
    /// Конструктор.
    /// </summary>
    public DoubleParameterValueDto()
    {
        // Sets the inherited kind tag to Double. MeasurementsUnitId and Restrictions stay null
        // unless they are assigned or read from JSON.
        this.Type = ParameterValueType.Double;
    }

    /// <summary>
    /// Создает копию текущего экземпляра и возвращает её.
    /// </summary>
    /// <returns>Созданный экземпляр класса.</returns>
    public override DoubleParameterValueDto Clone()
    {
        // Type, Comment, IsReadOnly and MeasurementsUnitId come from ParameterValueDto.Clone<T>;
        // Value and Restrictions are set here.
        DoubleParameterValueDto clone = this.Clone<DoubleParameterValueDto>();
        clone.Value = Value;
        // Null restrictions stay null.
        clone.Restrictions = Restrictions?.Clone<DoubleParameterValueRestrictionsDto>();
        return clone;
    }
}
