#nullable disable

using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// Параметр, заданный в виде Boolean.
/// </summary>
[DataContract(Name = "MnBooleanParameterValueDto")]
#pragma warning disable CA1819
public sealed record BooleanParameterValueDto : ParameterValueDto
{
    /// <summary>
    /// Значение.
    /// </summary>
    [JsonPropertyName("value")]
    public bool Value { get; set; }

    /// <summary>
    /// Ограничения.
    /// </summary>
    [JsonPropertyName("restrictions")]
    public BooleanParameterValueRestrictionsDto Restrictions { get; set; }

    /// <summary>
    /// Конструктор.
    /// </summary>
    public BooleanParameterValueDto ()
    {
        // Sets the inherited kind tag so readers can tell this record holds a bool. Restrictions
        // stays null until it is assigned.
        this.Type = ParameterValueType.Boolean;
    }
}
