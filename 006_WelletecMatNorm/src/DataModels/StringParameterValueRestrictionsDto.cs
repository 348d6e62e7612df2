using System.Collections.Generic;
using Welletec.Extensions;

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// Объект,  содержащий информацию об ограничениях 
/// на значения параметра вычислений имеющего строковый тип.
/// </summary>
public class StringParameterValueRestrictionsDto : ParameterValueRestrictionsDto
{
    /// <summary>
    /// Возвращает или задает ограничения на возможные значения параметра вычислений.
    /// </summary>
    public List<string> AllowableValues { get; set; } = new();

    /// <summary>
    /// Создает копию текущего экземпляра и возвращает её.
    /// </summary>
    /// <returns>Созданный экземпляр класса.</returns>
    public override StringParameterValueRestrictionsDto Clone()
    {
        StringParameterValueRestrictionsDto clone = this.Clone<StringParameterValueRestrictionsDto>();
        // ToList gives the copy its own list, so changes to it leave the original's values as they
        // are.
        clone.AllowableValues = AllowableValues.ToList();
        return clone;
    }
}
