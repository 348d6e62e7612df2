/*
 * Identifies an operation group as JSON by id and name; Name defaults to an empty string.
 */
using Welletec.Data.Manipulation;
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web
{
  public record OperationGroupDto
  {
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;
  }
}
