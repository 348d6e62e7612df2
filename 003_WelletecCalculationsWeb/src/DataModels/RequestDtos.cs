using Welletec.Calculations.Web.Converters;
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web.DataModels;

/// <summary>
/// Запрос одного расчета.
/// </summary>
public record CalculationRequestDto
{
    [JsonPropertyName("id")]
    [JsonConverter(typeof(GuidJsonConverter))]
    public Guid Id { get; set; }

    [JsonPropertyName("withPath")]
    public bool? WithPath { get; set; }
}

/// <summary>
/// Запрос дочерних расчетов группы (без группы - корневых).
/// </summary>
public record CalculationsRequestDto
{
    [JsonPropertyName("parentId")]
    public Guid? ParentId { get; set; }

    /// <summary>
    /// Отбор по требованиям: имя требования - значение.
    /// </summary>
    [JsonPropertyName("requirements")]
    public Dictionary<string, string>? Requirements { get; set; }

    [JsonPropertyName("withPath")]
    public bool? WithPath { get; set; }
}

/// <summary>
/// Запрос сущности по идентификатору.
/// </summary>
public record IdentifiableEntityRequestDto
{
    [JsonPropertyName("id")]
    [JsonConverter(typeof(GuidJsonConverter))]
    public Guid Id { get; set; }
}

/// <summary>
/// Запрос копирования или перемещения расчета в другую группу.
/// </summary>
public record CopyOrMoveCalculationRequestDto
{
    [JsonPropertyName("calculationId")]
    [JsonConverter(typeof(GuidJsonConverter))]
    public Guid CalculationId { get; set; }

    [JsonPropertyName("newParentCalculationId")]
    [JsonConverter(typeof(GuidJsonConverter))]
    public Guid NewParentCalculationId { get; set; }
}

/// <summary>
/// Запрос обмена местами (порядковыми номерами) двух параметров.
/// </summary>
public record SwapParametersRequestDto
{
    [JsonPropertyName("sourceParameterId")]
    [JsonConverter(typeof(GuidJsonConverter))]
    public Guid SourceParameterId { get; set; }

    [JsonPropertyName("targetParameterId")]
    [JsonConverter(typeof(GuidJsonConverter))]
    public Guid TargetParameterId { get; set; }
}
