/*
 * JSON body for a table lookup: a calculation id, converted by GuidJsonConverter, and a
 * WithInherited flag.
 */
using Welletec.Calculations.Web.Converters;
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web
{
  public record FindTablesRequestDto
  {
    [JsonPropertyName("calculationId")]
    [JsonConverter(typeof(GuidJsonConverter))]
    public Guid CalculationId { get; set; }

    [JsonPropertyName("withInherited")]
    public bool WithInherited { get; set; }
  }
}
