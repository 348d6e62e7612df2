using System.Collections.Generic;
using System.Linq;
using Welletec.Extensions;

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// Объект,  содержащий информацию об ограничениях 
/// на значения параметра вычислений имеющего логический тип.
/// </summary>
public class BooleanParameterValueRestrictionsDto : ParameterValueRestrictionsDto
{
    /// <summary>
    /// Возвращает или задает ограничения на возможные значения параметра вычислений.
    /// </summary>
    public List<string> AllowableValues { get; set; } = new();

    /// <summary>
    /// Создает копию текущего экземпляра и возвращает её.
    /// </summary>
    /// <returns>Созданный экземпляр класса.</returns>
    public override BooleanParameterValueRestrictionsDto Clone()
    {
        BooleanParameterValueRestrictionsDto clone = this.Clone<BooleanParameterValueRestrictionsDto>();
        // ToList gives the copy its own list, so adding to or removing from it leaves the
        // original's values as they are.
        clone.AllowableValues = AllowableValues.ToList();
        return clone;
    }
}
