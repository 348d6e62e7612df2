/*
 * Abstract JSON base whose Type only derived records can initialize.
 */
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web;

public abstract record ValueSourceDto
{
    [JsonPropertyName("type")]
    public ValueSourceType Type { get; protected init; }
}
