// Stand-in for the maker's Polynom object reference DTO, which no registry serves: only the members this project uses.
using System.Text.Json.Serialization;

namespace Welletec.Common.Web.Integration;

/// <summary>
/// Ссылка на объект ПОЛИНОМ:MDM.
/// </summary>
// Named explicitly: the editor also reads it with the serializer's default (case-sensitive) options.
public class PolynomIdentifiableObjectDto
{
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("objectId")]
    public int ObjectId { get; set; }

    [JsonPropertyName("typeId")]
    public int TypeId { get; set; }
}
