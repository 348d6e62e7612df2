using System.Collections.Generic;
using System.Linq;
using Welletec.Extensions;

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// Объект,  содержащий информацию об ограничениях 
/// на значения параметра вычислений имеющего вещественный тип.
/// </summary>
public class DoubleParameterValueRestrictionsDto : ParameterValueRestrictionsDto
{
    /// <summary>
    /// Возвращает или задает ограничения на возможные значения параметра вычислений.
    /// </summary>
    public List<double> AllowableValues { get; set; } = new();

    /// <summary>
    /// Создает копию текущего экземпляра и возвращает её.
    /// </summary>
    /// <returns>Созданный экземпляр класса.</returns>
    public override DoubleParameterValueRestrictionsDto Clone()
    {
        DoubleParameterValueRestrictionsDto clone = this.Clone<DoubleParameterValueRestrictionsDto>();
        // The copy gets a new list with the same numbers, so its range or list can change without
        // touching the original.
        clone.AllowableValues = this.AllowableValues.ToList();
        return clone;
    }
}
