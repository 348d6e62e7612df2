/*
 * Checks a loaded ServerConfig and collects each problem under its settings key, so one call
 * reports every missing or malformed value instead of stopping at the first; an empty result is
 * valid.
 */
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Welletec.Calculations.Web.Server.Repositories;
using Welletec.Data;

namespace Welletec.Calculations.Web.Server.Configuration;

/// <summary>
/// Проверка настроек сервера. Ключи ошибок - имена параметров в файле настроек (commonServer.remoteAddress и т.д.).
/// </summary>
public class ConfigurationValidator
{
	public ModelStateDictionary Validate(ServerConfig config)
	{
		var result = new ModelStateDictionary();

		if (string.IsNullOrWhiteSpace(config.Identifier))
			result.AddModelError("identifier", Welletec.Resources.ValueRequired);

		ValidateAddress(result, "commonServer.remoteAddress", config.CommonServer?.RemoteAddress);
		ValidateAddress(result, "commonServer.localAddress", config.CommonServer?.LocalAddress);

		string location = config.Repository?.Location;
		if (string.IsNullOrWhiteSpace(location))
			result.AddModelError("repository.location", Welletec.Resources.ValueRequired);
		else
		{
			try
			{
				// The manager is built only to test the location: any exception becomes a format
				// error and the instance is discarded.
				_ = RepositoryManagerFactory.Create(new RepositoryLocation(location));
			}
			catch (Exception)
			{
				result.AddModelError("repository.location", Welletec.Resources.ValueHasIncorrectFormat);
			}
		}

		return result;
	}

	/// <summary>
	/// A blank value is reported as missing; otherwise only an absolute URI passes, so a relative
	/// "api/x" gets a format error.
	/// </summary>
	private static void ValidateAddress(ModelStateDictionary result, string key, string value)
	{
		if (string.IsNullOrWhiteSpace(value))
			result.AddModelError(key, Welletec.Resources.ValueRequired);
		else if (!Uri.TryCreate(value, UriKind.Absolute, out _))
		{
			result.AddModelError(key, Welletec.Resources.ValueHasIncorrectFormat);
		}
	}
}
