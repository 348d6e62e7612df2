/*
 * An operation as JSON: id, name, state, its group and its list of steps.
 */
using Welletec.Data.Manipulation;
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web
{
  public record OperationDto
  {
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("state")]
    public OperationState State { get; set; }

    /// <summary>
    /// Marked required, so any object initializer must set Group and Steps.
    /// </summary>
    [JsonPropertyName("group")]
    public required OperationGroupDto Group { get; set; }

    [JsonPropertyName("steps")]
    public required List<OperationStepDto> Steps { get; set; }
  }
}
