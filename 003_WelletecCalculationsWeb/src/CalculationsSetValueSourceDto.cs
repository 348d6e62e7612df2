/*
 * Describes a value source built from a list of calculations and serialized as JSON; the plain
 * properties wrap private fields that start non-null.
 */
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web
{
  public record CalculationsSetValueSourceDto : ValueSourceDto
  {
    private List<CalculationValueSourceDto> _calculations = new List<CalculationValueSourceDto>();
    private byte _resultsCompositionMethod;
    private string _measurementsUnitId = string.Empty;

    /// <summary>
    /// Sets the inherited Type when the object is constructed, so every new instance is tagged as a
    /// calculations set.
    /// </summary>
    public CalculationsSetValueSourceDto()
      => Type = ValueSourceType.CalculationsSet;

    [JsonPropertyName("calculations")]
    public List<CalculationValueSourceDto> Calculations { get => _calculations; set => _calculations = value; }

    [JsonPropertyName("resultsCompositionMethod")]
    public byte ResultsCompositionMethod { get => _resultsCompositionMethod; set => _resultsCompositionMethod = value; }

    [JsonPropertyName("measurementsUnitId")]
    public string MeasurementsUnitId { get => _measurementsUnitId; set => _measurementsUnitId = value; }
  }
}
