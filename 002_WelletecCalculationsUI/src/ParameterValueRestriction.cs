using Welletec.Calculations.Web;

namespace Welletec.Calculations.UI.DataModels;

/// <summary>
/// Данные об ограничениях значения параметра: тип ограничения и список допустимых значений.
/// </summary>
internal class ParameterValueRestriction
{
    /// <summary>
    /// Тип ограничения.
    /// </summary>
    public AllowableValuesType Type { get; set; }

    /// <summary>
    /// Допустимые значения.
    /// </summary>
    public List<AllowableValuesItemDto> Data { get; set; } = [];
}
