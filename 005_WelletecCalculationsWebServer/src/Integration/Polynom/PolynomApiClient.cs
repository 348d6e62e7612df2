using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web.Server.Integration.Polynom;

/// <summary> Тип свойства справочника Полином </summary>
internal enum PolynomPropertyType
{
	String,
	List,
	Section,
	Change,
	Boolean,
	Colour,
	Integer,
	Double,
	Date,
	Reference,
}

/// <summary> Определение свойства справочника Полином </summary>
internal class PropertyDefinitionDto
{
	[JsonPropertyName("code")]
	public string Code { get; set; } = string.Empty;

	[JsonPropertyName("type")]
	[JsonConverter(typeof(JsonStringEnumConverter<PolynomPropertyType>))]
	public PolynomPropertyType Type { get; set; }
}

/// <summary> Клиент веб-сервера Полином </summary>
internal class PolynomApiClient(HttpClient httpClient)
{
	/// <summary> Найти определение свойства по имени; null, если его нет </summary>
	public async Task<PropertyDefinitionDto?> GetPropertyDefinitionByNameAsync(string name, CancellationToken cancellationToken)
	{
		using var response = await httpClient.PostAsJsonAsync("api/v1/property-definition/get-by-name", new { name }, cancellationToken);

		if (response.StatusCode == HttpStatusCode.NotFound)
			return null;

		response.EnsureSuccessStatusCode();
		return await response.Content.ReadFromJsonAsync<PropertyDefinitionDto>(cancellationToken);
	}
}
