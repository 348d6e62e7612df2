/*
 * Serves GET /api/description, which reports this server's configured identifier, assembly file
 * version, product Guid, numeric state and common server address. When ServerManager reports the
 * Normal state it also opens the configured repository and adds its version; a failure there is
 * logged and the description is still returned with 200.
 */
using System;
using System.Reflection;
using Welletec.Calculations.Web.Server.Configuration;
using Welletec.Common.Web.DataModels;
using Welletec.Data;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

using static Microsoft.AspNetCore.Http.StatusCodes;

namespace Welletec.Calculations.Web.Server;

[Route("/api")]
[ApiController]
internal class RootController : ControllerBase
{
	private readonly ServerManager _ServerManager;
	private readonly ServerConfig _ServerConfig;
	private readonly ILogger<RootController> _Logger;

	public RootController(ServerManager serverManager, ServerConfig serverConfig, ILogger<RootController> logger)
	{
		_ServerManager = serverManager;
		_ServerConfig = serverConfig;
		_Logger = logger;
	}

	[HttpGet("description"), Produces("application/json"), ProducesResponseType(Status200OK)]
	public ActionResult<ServerDescriptionExDto> GetDescription()
	{
		var description = new ServerDescriptionExDto();

		description.Identifier = _ServerConfig.Identifier;
		// The version comes from AssemblyFileVersionAttribute and falls back to an empty string
		// when the attribute is absent.
		description.Version = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version ?? string.Empty;
		description.ProductId = Globals.MatNormId;
		// State is sent as the enum's integer value, so clients have to map the number back to a
		// ServerState.
		description.State = (int)_ServerManager.ServerState;
		description.CommonServerAddress = _ServerConfig.CommonServer.RemoteAddress;

		// In any other state RepositoryVersion keeps its default and the repository is not opened.
		if (_ServerManager.ServerState == ServerState.Normal)
		{
			try
			{
				var location = new RepositoryLocation(_ServerConfig.Repository.Location);
				var repositoryManager = Repositories.RepositoryManagerFactory.Create(location);
				description.RepositoryVersion = repositoryManager.GetVersion().ToString();
			}
			catch (Exception ex)
			{
				_Logger.LogError(ex, "Не удалось получить версию репозитория.");
			}
		}

		return Ok(description);
	}
}
