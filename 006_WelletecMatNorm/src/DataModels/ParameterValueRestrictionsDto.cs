using System;
using System.Text.Json.Serialization;
using System.Threading.RateLimiting;
using Welletec.Extensions;

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// Объект,  содержащий информацию об ограничениях 
/// на значения параметра вычислений.
/// </summary>
[JsonDerivedType(typeof(DoubleParameterValueRestrictionsDto))]
[JsonDerivedType(typeof(StringParameterValueRestrictionsDto))]
[JsonDerivedType(typeof(BooleanParameterValueRestrictionsDto))]
public class ParameterValueRestrictionsDto
{
    /// <summary>
    /// Возвращает или задает тип ограничений.
    /// </summary>
    public DoubleParameterValueRestrictionsType Type { get; set; }

    /// <summary>
    /// Создает копию текущего экземпляра и возвращает её.
    /// </summary>
    /// <returns>Созданный экземпляр класса.</returns>
    public virtual ParameterValueRestrictionsDto Clone()
    {
        // This class has no instance Clone<T>, so this calls the extension from
        // Welletec.Extensions. Derived types override this to copy AllowableValues.
        return this.Clone<ParameterValueRestrictionsDto>();
    }
}
