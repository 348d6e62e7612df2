using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web.Server.Configuration;

/// <summary>
/// Настройки сервера (файл Welletec.Calculations.Web.Server.config).
/// </summary>
public class ServerConfig
{
	/// <summary> Идентификатор сервера в комплекте продуктов </summary>
	[JsonPropertyName("identifier")]
	public string Identifier { get; set; } = string.Empty;

	/// <summary> Настройки общего сервера </summary>
	[JsonPropertyName("commonServer")]
	public CommonServerConfig CommonServer { get; set; } = new();

	/// <summary> Настройки хранилища данных </summary>
	[JsonPropertyName("repository")]
	public RepositoryConfig Repository { get; set; } = new();
}

/// <summary>
/// Адреса общего сервера: внешний (для клиентов и проверки токенов) и локальный (для запросов сервера).
/// </summary>
public class CommonServerConfig : Features.Administration.CommonServerConfigDto
{
}

/// <summary>
/// Расположение хранилища данных, например postgresql://Host=...;Database=...
/// </summary>
public class RepositoryConfig
{
	[JsonPropertyName("location")]
	public string Location { get; set; } = string.Empty;
}
