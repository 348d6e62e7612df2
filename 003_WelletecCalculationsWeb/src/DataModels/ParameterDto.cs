using Welletec.Calculations.Web.Converters;
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web.DataModels;

/// <summary>
/// Параметр расчета.
/// </summary>
public record ParameterDto : IComparable<ParameterDto>
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("calculationId")]
    public Guid CalculationId { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("designation")]
    public string Designation { get; set; } = string.Empty;

    [JsonPropertyName("description")]
    public string? Description { get; set; }

    [JsonPropertyName("valueType")]
    public ParameterValueType ValueType { get; set; }

    /// <summary>
    /// Источник значения; его тип задает поле "type".
    /// </summary>
    [JsonPropertyName("valueSource")]
    [JsonConverter(typeof(ValueSourceDtoJsonConverter))]
    public ValueSourceDto ValueSource { get; set; } = new UserValueSourceDto();

    [JsonPropertyName("isVisible")]
    public bool IsVisible { get; set; }

    [JsonPropertyName("orderStep")]
    public int OrderStep { get; set; }

    /// <summary>
    /// Путь от корня справочника до расчета, которому принадлежит параметр, если он запрошен.
    /// </summary>
    [JsonPropertyName("path")]
    public List<CalculationDto>? Path { get; set; }

    /// <summary>
    /// Порядок параметров: по типу источника значения, затем параметры предков раньше своих
    /// (по длине пути), затем по порядковому номеру и обозначению.
    /// </summary>
    public int CompareTo(ParameterDto? other)
    {
        if (other is null)
            return 1;
        if (ValueSource.Type != other.ValueSource.Type)
            return ValueSource.Type.CompareTo(other.ValueSource.Type);
        if ((Path?.Count ?? 0) != (other.Path?.Count ?? 0))
            return (Path?.Count ?? 0).CompareTo(other.Path?.Count ?? 0);
        if (OrderStep != other.OrderStep)
            return OrderStep.CompareTo(other.OrderStep);
        return string.Compare(Designation, other.Designation, StringComparison.InvariantCultureIgnoreCase);
    }
}
