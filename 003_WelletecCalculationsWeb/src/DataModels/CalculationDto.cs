using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web.DataModels;

/// <summary>
/// Расчет или группа расчетов справочника.
/// </summary>
public record CalculationDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    /// <summary>
    /// Родительская группа; <see langword="null"/> - корень справочника.
    /// </summary>
    [JsonPropertyName("parentId")]
    public Guid? ParentId { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("description")]
    public string? Description { get; set; }

    /// <summary>
    /// Изображение (слайд) расчета.
    /// </summary>
    [JsonPropertyName("slide")]
    public byte[]? Slide { get; set; }

    /// <summary>
    /// <see langword="true"/> - расчет, <see langword="false"/> - группа расчетов.
    /// </summary>
    [JsonPropertyName("isFinal")]
    public bool IsFinal { get; set; }

    /// <summary>
    /// Путь от корня справочника, если он запрошен.
    /// </summary>
    [JsonPropertyName("path")]
    public List<CalculationDto>? Path { get; set; }
}
