using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

#nullable disable

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// Требование.
/// </summary>
[DataContract(Name = "MnRequirementDto")]
#pragma warning disable CA1819
public sealed record RequirementDto
{
    /// <summary>
    /// Идентификатор.
    /// </summary>
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    /// <summary>
    /// Наименование.
    /// </summary>
    [JsonPropertyName("Name")]
    public string Name { get; set; }

    /// <summary>
    /// Значение.
    /// </summary>
    [JsonPropertyName("value")]
    public string Value { get; set; }

    /// <summary>
    /// Конструктор.
    /// </summary>
    public RequirementDto ()
    {
        // Each new instance gets a fresh random Id, and System.Text.Json replaces it only when the
        // JSON has "id". Name and Value start empty rather than null.
        this.Id = Guid.NewGuid();
        this.Name = string.Empty;
        this.Value = string.Empty;
    }
}
