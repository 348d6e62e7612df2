/*
 * JSON body for a requirements lookup: a calculation id plus two boolean flags.
 */
using Welletec.Calculations.Web.Converters;
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web
{
  public record FindRequirementsRequestDto
  {
    /// <summary>
    /// The id is converted by GuidJsonConverter, not the default Guid handling.
    /// </summary>
    [JsonPropertyName("calculationId")]
    [JsonConverter(typeof(GuidJsonConverter))]
    public Guid CalculationId { get; set; }

    [JsonPropertyName("withInherited")]
    public bool WithInherited { get; set; }

    [JsonPropertyName("withPaths")]
    public bool WithPaths { get; set; }
  }
}
