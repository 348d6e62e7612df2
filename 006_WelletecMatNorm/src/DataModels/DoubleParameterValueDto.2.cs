using System.Runtime.Serialization;
using System.Text.Json.Serialization;

#nullable disable

namespace Welletec.MatNorm.DataModels;

/// <summary>
/// Параметр, заданный в виде Double.
/// </summary>
[DataContract(Name = "MnDoubleParameterValueDto")]
#pragma warning disable CA1819
public sealed record DoubleParameterValueDto : ParameterValueDto
{
    /// <summary>
    /// Значение.
    /// </summary>
    [JsonPropertyName("value")]
    public double Value { get; set; }

    /// <summary>
    /// Свойство измерения.
    /// </summary>
    [JsonPropertyName("measurementsUnitId")]
    public string MeasurementsUnitId { get; set; }

    /// <summary>
    /// Ограничения.
    /// </summary>
    [JsonPropertyName("restrictions")]
    public DoubleParameterValueRestrictionsDto Restrictions { get; set; }

    /// <summary>
    /// Конструктор.
    /// </summary>
    public DoubleParameterValueDto ()
    {
        // Sets the inherited kind tag to Double. MeasurementsUnitId and Restrictions stay null
        // unless they are assigned or read from JSON.
        this.Type = ParameterValueType.Double;
    }
}
