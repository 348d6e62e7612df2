using System.Collections.Generic;
using System.Runtime.Serialization;

#nullable disable

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// ParameterValueRestrictionsDto для Double.
/// </summary>
[DataContract(Name = "MnDoubleParameterValueRestrictionsDto")]
#pragma warning disable CA1819
public sealed record DoubleParameterValueRestrictionsDto
{
    /// <summary>
    /// Тип.
    /// </summary>
    public DoubleParameterValueRestrictionsType Type { get; set; }

    /// <summary>
    /// Список или диапазон.
    /// </summary>
    public List<double> AllowableValues { get; set; }

    /// <summary>
    /// Конструктор.
    /// </summary>
    public DoubleParameterValueRestrictionsDto ()
    {
        // How AllowableValues is read depends on Type. Type is not set here, so it defaults to
        // List (0) and each entry counts as a separate allowed value.
        this.AllowableValues = new List<double>();
    }
}
