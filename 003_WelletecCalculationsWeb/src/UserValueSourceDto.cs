/*
 * JSON value source for user-entered values, with allowable values and a measurement unit id.
 */
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web;

public record UserValueSourceDto : ValueSourceDto
{
    /// <summary>
    /// Type is set here because the base property's init accessor is protected.
    /// </summary>
    public UserValueSourceDto()
    {
        Type = ValueSourceType.User;
    }

    [JsonPropertyName("allowableValuesType")]
    public AllowableValuesType AllowableValuesType { get; set; }

    [JsonPropertyName("allowableValues")]
    public List<AllowableValuesItemDto> AllowableValues { get; set; } = [];
    
    [JsonPropertyName("measurementsUnitId")]
    public string MeasurementsUnitId { get; set; } = string.Empty;
}
