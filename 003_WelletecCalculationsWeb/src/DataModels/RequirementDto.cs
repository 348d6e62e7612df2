/*
 * Carries one calculation requirement as a JSON record: its own id, the id of the calculation it
 * belongs to, a name and an optional value.
 */
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web.DataModels;

/// <summary>
/// Требование расчета (имя и значение).
/// </summary>
public record RequirementDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("calculationId")]
    public Guid CalculationId { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Unlike Name, Value may stay null.
    /// </summary>
    [JsonPropertyName("value")]
    public string? Value { get; set; }
}
