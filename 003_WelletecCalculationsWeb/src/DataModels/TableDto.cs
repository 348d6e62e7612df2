using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web.DataModels;

/// <summary>
/// Таблица справочника.
/// </summary>
public record TableDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Содержимое, записанное <see cref="DataTableReaderWriter"/> (XML или JSON).
    /// </summary>
    [JsonPropertyName("content")]
    public string Content { get; set; } = string.Empty;

    [JsonPropertyName("measurementsUnitId")]
    public string? MeasurementsUnitId { get; set; }
}
