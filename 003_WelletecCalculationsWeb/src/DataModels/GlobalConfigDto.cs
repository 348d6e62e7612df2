using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web.DataModels;

/// <summary>
/// Глобальные настройки калькулятора.
/// </summary>
public record GlobalConfigDto
{
    /// <summary>
    /// Количество знаков после запятой округления.
    /// </summary>
    [JsonPropertyName("decimalPlaces")]
    public byte DecimalPlaces { get; set; } = 5;

    ///<summary>
    ///Настройки многочленов.
    ///</summary>
    ///<remarks>
    ///Назначение многочлена определяется его местоположением, указанным в <see cref="PolynomConfigDto.Locations"/>.
    ///</remarks>
    [JsonPropertyName("polynom")]
    public List<PolynomConfigDto> Polynom { get; set; } = [];
}
