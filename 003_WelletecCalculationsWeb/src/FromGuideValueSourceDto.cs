/*
 * Value source taken from a guide, holding a parameter reference and a name. Both default to empty
 * strings rather than null.
 */
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web;

public record FromGuideValueSourceDto : ValueSourceDto
{
    private string _reference = string.Empty;
    /// <summary>
    /// Ссылка на параметр.
    /// </summary>
    [JsonPropertyName("reference")]
    public string Reference
    {
        get => _reference;
        set => _reference = value;
    }

    private string _name = string.Empty;
    /// <summary>
    /// Строка параметра в справочнике.
    /// </summary>
    [JsonPropertyName("name")]
    public string Name
    {
        get => _name;
        set => _name = value;
    }

    public FromGuideValueSourceDto()
    {
        // Set here so every new instance serializes with the Guide discriminator that the
        // converter switches on when reading.
        Type = ValueSourceType.Guide;
    }
}
