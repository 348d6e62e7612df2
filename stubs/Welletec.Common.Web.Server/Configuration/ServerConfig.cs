// Stand-in for the common server's settings classes (Welletec.Common.Web.Server.Configuration, not served by any
// registry): only the repository location that the common configurator reads from the server's JSON settings file.
using System.Text.Json.Serialization;

namespace Welletec.Common.Web.Server.Configuration;

/// <summary>
/// Настройки сервера.
/// </summary>
public class ServerConfig
{
	/// <summary>
	/// Настройки хранилища.
	/// </summary>
	[JsonPropertyName("repository")]
	public RepositoryConfig Repository { get; set; }
}

/// <summary>
/// Настройки хранилища.
/// </summary>
public class RepositoryConfig
{
	/// <summary>
	/// Расположение хранилища ("provider://parameters").
	/// </summary>
	[JsonPropertyName("location")]
	public string Location { get; set; }
}
