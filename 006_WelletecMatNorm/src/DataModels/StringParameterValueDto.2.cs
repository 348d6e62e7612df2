using System.Runtime.Serialization;
using System.Text.Json.Serialization;

#nullable disable

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// Параметр, заданный в виде String.
/// </summary>
[DataContract(Name = "MnStringParameterValueDto")]
#pragma warning disable CA1819
public sealed record StringParameterValueDto : ParameterValueDto
{
    /// <summary>
    /// Значение.
    /// </summary>
    [JsonPropertyName("value")]
    public string Value { get; set; } = string.Empty;

    /// <summary>
    /// Ограничения.
    /// </summary>
    [JsonPropertyName("restrictions")]
    public StringParameterValueRestrictionsDto Restrictions { get; set; }

    /// <summary>
    /// Конструктор.
    /// </summary>
    public StringParameterValueDto ()
    {
        // The property initializer runs before this body, so Value is already empty rather than
        // null.
        this.Type = ParameterValueType.String;
    }
}
