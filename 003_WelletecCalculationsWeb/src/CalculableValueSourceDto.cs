using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web;

/// <summary>
/// Source whose value is computed from a formula; the constructor fixes Type to Expression so the
/// converter picks this record when reading it back.
/// </summary>
public record CalculableValueSourceDto : ValueSourceDto
{
    private string _formula = string.Empty;
    /// <summary>
    /// Формула.
    /// </summary>
    [JsonPropertyName("formula")]
    public string Formula
    {
        get => _formula;
        set => _formula = value;
    }

    private string _measurementsUnitId = string.Empty;
    /// <summary>
    /// Id единицы измерения.
    /// </summary>
    [JsonPropertyName("measurementsUnitId")]
    public string MeasurementsUnitId
    {
        get => _measurementsUnitId;
        set => _measurementsUnitId = value;
    }

    public CalculableValueSourceDto()
    {
        Type = ValueSourceType.Expression;
    }
}
