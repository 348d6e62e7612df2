/*
 * JSON value source naming a table, optionally one of its cells, plus a list of input parameter
 * strings.
 */
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web;

public record TableValueSourceDto : ValueSourceDto
{
    public TableValueSourceDto()
    {
        Type = ValueSourceType.Table;
    }

    [JsonPropertyName("tableId")]
    public Guid TableId { get; set; } = Guid.Empty;

    [JsonPropertyName("cellId")]
    public Guid? CellId { get; set; }

    [JsonPropertyName("inputParameters")]
    public List<string> InputParameters { get; set; } = [];
}
