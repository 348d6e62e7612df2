/*
 * Carries one name/value string pair as JSON; both default to empty strings, not null.
 */
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web
{
  public record AllowableValuesItemDto
  {
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("value")]
    public string Value { get; set; } = string.Empty;
  }
}
