/*
 * JSON body for a parameter lookup by calculation, with two flags and a table id.
 */
using Welletec.Calculations.Web.Converters;
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web
{
  public record FindParametersRequestDto
  {
    /// <summary>
    /// Guid ids go through GuidJsonConverter instead of the serializer's built-in Guid handling.
    /// </summary>
    [JsonPropertyName("calculationId")]
    [JsonConverter(typeof(GuidJsonConverter))]
    public Guid CalculationId { get; set; }

    [JsonPropertyName("withInherited")]
    public bool WithInherited { get; set; }

    [JsonPropertyName("withPaths")]
    public bool WithPaths { get; set; }

    [JsonPropertyName("usingTableId")]
    [JsonConverter(typeof(GuidJsonConverter))]
    public Guid UsingTableId { get; set; }
  }
}
