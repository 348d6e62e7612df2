using System.Runtime.Serialization;

namespace Welletec.MatNorm;

/// <summary>
/// Тип ограничений Double.
/// </summary>
[DataContract(Name = "MnDoubleParameterValueRestrictionsType")]
public enum DoubleParameterValueRestrictionsType
{
    /// <summary>
    /// Zero is the default for an unset enum field, so missing restrictions type means List.
    /// </summary>
    List = 0,
    Range = 1,
}
