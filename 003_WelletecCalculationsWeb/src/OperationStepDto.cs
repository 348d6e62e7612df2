/*
 * One named step of an operation, with its state and result strings; Name and Result start empty
 * rather than null.
 */
using Welletec.Data.Manipulation;
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web
{
  public record OperationStepDto
  {
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("state")]
    public OperationState State { get; set; }

    [JsonPropertyName("result")]
    public List<string> Result { get; set; } = [];
  }
}
