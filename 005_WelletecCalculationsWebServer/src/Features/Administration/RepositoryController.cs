/*
 * Serves admin-only HTTP POST endpoints that manage a repository database named by a plain-text
 * location string in the request body. Each endpoint that takes a location parses it into a
 * RepositoryLocation and refuses one whose Parameters come out empty. Create, update and restore
 * also refuse to touch the database the server itself is configured to use unless the server is in
 * the Maintenance state. Create and update finish their work before answering, while backup and
 * restore are handed to RepositoryMaintenanceService, which returns a process id that the client
 * passes to the matching get-…-description endpoint. Exceptions from the work come back as 500
 * problem responses carrying the exception message.
 */
using Welletec.Calculations.Web.Server.Configuration;
using Welletec.Calculations.Web.Server.Repositories;
using Welletec.Data;
using Welletec.Extensions;
using Welletec.Common.Web.Swagger;
using System;
using System.Collections.Generic;
using System.Net.Mime;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Welletec.Calculations.Web.Server.Features.Administration;

[Route("api/administration/repository")]
[ApiController]
[AuthorizeAdmin]
[SwaggerExclude]
[SwaggerTag("Administration")]
internal class RepositoryController : ControllerBase
{
	/// <summary>
	/// Supplies the server's own repository location, which is read on each guarded call and
	/// compared with the requested one.
	/// </summary>
	private readonly ServerConfig _ServerConfig;
	/// <summary>
	/// Its ServerState decides whether the server's own database may be created, updated or
	/// restored.
	/// </summary>
	private readonly ServerManager _ServerManager;
	private readonly RepositoryMaintenanceService _MaintenanceService;

	public RepositoryController(ServerConfig serverConfig, ServerManager serverManager, RepositoryMaintenanceService maintenanceService)
	{
		_ServerConfig = serverConfig;
		_ServerManager = serverManager;
		_MaintenanceService = maintenanceService;
	}

	[HttpPost("get-archives")]
	[Produces(MediaTypeNames.Application.Json)]
	[ProducesResponseType(StatusCodes.Status200OK)]
	public ActionResult<List<string>> GetArchives()
	{
		// Needs no location: the maintenance service's archive list is sent back as a JSON array.
		return Ok(_MaintenanceService.GetArchives());
	}

	[HttpPost("get-status")]
	[Consumes(MediaTypeNames.Text.Plain)]
	[Produces(MediaTypeNames.Text.Plain)]
	[ProducesResponseType(StatusCodes.Status200OK)]
	[ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status500InternalServerError)]
	public async Task<ActionResult<int>> GetRepositoryStatus([FromBody] string location, CancellationToken cancellationToken)
	{
		// An empty body and a location whose parsed parameters are empty both answer 200 with the
		// value 1, not an error, and no repository is contacted.
		if (string.IsNullOrEmpty(location))
		{
			return Ok(1);
		}

		var locationInfo = new RepositoryLocation(location);

		if (string.IsNullOrEmpty(locationInfo.Parameters))
		{
			return Ok(1);
		}

		try
		{
			// The status enum is sent as its integer value; any exception, a cancellation
			// included, is caught below and becomes a 500.
			var status = await RepositoriesManager.GetRepositoryStatusAsync(locationInfo, cancellationToken);
			return Ok((int)status);
		}
		catch (Exception ex)
		{
			return Problem(ex.GetMessage(), statusCode: StatusCodes.Status500InternalServerError);
		}
	}

	[HttpPost("create")]
	[Consumes(MediaTypeNames.Text.Plain)]
	[Produces(MediaTypeNames.Application.Json)]
	[ProducesResponseType(StatusCodes.Status200OK)]
	[ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status500InternalServerError)]
	public async Task<ActionResult> CreateRepository([FromBody] string location, CancellationToken cancellationToken)
	{
		// Two separate checks give the same 400: an empty raw string, and a string that parses but
		// yields no parameters.
		if (string.IsNullOrEmpty(location))
		{
			return Problem(Welletec.Resources.DatabaseConnectionParametersAreNotSet, statusCode: StatusCodes.Status400BadRequest);
		}

		var locationInfo = new RepositoryLocation(location);

		if (string.IsNullOrEmpty(locationInfo.Parameters))
		{
			return Problem(Welletec.Resources.DatabaseConnectionParametersAreNotSet, statusCode: StatusCodes.Status400BadRequest);
		}

		// The guard only applies when the server has a configured location. If the server is
		// configured for database X and not in Maintenance, a request for X gets 400, while a
		// request for Y goes ahead in any state.
		var serverLocation = _ServerConfig.Repository.Location;

		if (!string.IsNullOrEmpty(serverLocation))
		{
			var serverRepositoryLocation = new RepositoryLocation(serverLocation);

			if (serverRepositoryLocation.IsSameDatabase(locationInfo) && _ServerManager.ServerState != ServerState.Maintenance)
			{
				return Problem(Resources.CreatingTheDatabaseIsAllowedOnlyInMaintenanceMode, statusCode: StatusCodes.Status400BadRequest);
			}
		}

		try
		{
			// A new manager is built for the requested location on each call, and CreateAsync is
			// awaited, so the 204 is sent only after creation completes.
			var repositoryManager = RepositoryManagerFactory.Create(locationInfo);
			await repositoryManager.CreateAsync(cancellationToken);
		}
		catch (Exception ex)
		{
			return Problem(ex.GetMessage(), statusCode: StatusCodes.Status500InternalServerError);
		}

		return NoContent();
	}

	[HttpPost("update")]
	[Consumes(MediaTypeNames.Text.Plain)]
	[Produces(MediaTypeNames.Application.Json)]
	[ProducesResponseType(StatusCodes.Status204NoContent)]
	[ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status400BadRequest)]
	[ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status500InternalServerError)]
	public async Task<ActionResult> UpdateRepository([FromBody] string location, CancellationToken cancellationToken)
	{
		if (string.IsNullOrEmpty(location))
		{
			return Problem(Welletec.Resources.DatabaseConnectionParametersAreNotSet, statusCode: StatusCodes.Status400BadRequest);
		}

		var locationInfo = new RepositoryLocation(location);

		if (string.IsNullOrEmpty(locationInfo.Parameters))
		{
			return Problem(Welletec.Resources.DatabaseConnectionParametersAreNotSet, statusCode: StatusCodes.Status400BadRequest);
		}

		// Same guard as create, with its own message: the server's own database can be updated
		// only in Maintenance.
		var serverLocation = _ServerConfig.Repository.Location;

		if (!string.IsNullOrEmpty(serverLocation))
		{
			var serverRepositoryLocation = new RepositoryLocation(serverLocation);

			if (serverRepositoryLocation.IsSameDatabase(locationInfo) && _ServerManager.ServerState != ServerState.Maintenance)
			{
				return Problem(Resources.UpdatingTheDatabaseIsAllowedOnlyInMaintenanceMode, statusCode: StatusCodes.Status400BadRequest);
			}
		}

		try
		{
			var repositoryManager = RepositoryManagerFactory.Create(locationInfo);
			// Awaited like create; success answers 204 with no body.
			await repositoryManager.UpdateAsync(cancellationToken);
		}
		catch (Exception ex)
		{
			return Problem(ex.GetMessage(), statusCode: StatusCodes.Status500InternalServerError);
		}

		return NoContent();
	}

	[HttpPost("start-backup")]
	[Consumes(MediaTypeNames.Text.Plain)]
	[Produces(MediaTypeNames.Text.Plain)]
	[ProducesResponseType(typeof(string), StatusCodes.Status204NoContent)]
	[ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status400BadRequest)]
	[ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status500InternalServerError)]
	public ActionResult<string> BackupRepository([FromBody] string location)
	{
		// Unlike create, update and restore, backup applies no maintenance-state guard, so any
		// location with parameters reaches StartBackup.
		if (string.IsNullOrEmpty(location))
		{
			return Problem(Welletec.Resources.DatabaseConnectionParametersAreNotSet, statusCode: StatusCodes.Status400BadRequest);
		}

		var locationInfo = new RepositoryLocation(location);

		if (string.IsNullOrEmpty(locationInfo.Parameters))
		{
			return Problem(Welletec.Resources.DatabaseConnectionParametersAreNotSet, statusCode: StatusCodes.Status400BadRequest);
		}

		try
		{
			// StartBackup hands back a process id and this method does not wait for the backup;
			// the id is what get-backup-description expects.
			var processId = _MaintenanceService.StartBackup(locationInfo);
			return Ok(processId);
		}
		catch (Exception ex)
		{
			return Problem(ex.GetMessage(), statusCode: StatusCodes.Status500InternalServerError);
		}
	}

	[HttpPost("get-backup-description")]
	[Consumes(MediaTypeNames.Text.Plain)]
	[Produces(MediaTypeNames.Application.Json)]
	[ProducesResponseType(StatusCodes.Status200OK)]
	[ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status400BadRequest)]
	public ActionResult<RepositoryProcessDto> GetBackupRepositoryDescription([FromBody] string processId)
	{
		// Only an empty id is rejected; whatever GetBackupDescription returns for the id is passed
		// straight to Ok.
		if (string.IsNullOrEmpty(processId))
		{
			return Problem(Resources.ProcessIdIsNotDefined, statusCode: StatusCodes.Status400BadRequest);
		}

		var processDto = _MaintenanceService.GetBackupDescription(processId);

		return Ok(processDto);
	}

	[HttpPost("start-restore")]
	[Consumes(MediaTypeNames.Text.Plain)]
	[Produces(MediaTypeNames.Text.Plain)]
	[ProducesResponseType(typeof(string), StatusCodes.Status200OK)]
	[ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status400BadRequest)]
	[ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status500InternalServerError)]
	public ActionResult<string> ImportRepository([FromBody] string location, [FromQuery] string archive)
	{
		// The order of checks decides the message: an empty location is reported before a missing
		// archive, and a missing archive before empty parsed parameters.
		if (string.IsNullOrEmpty(location))
		{
			return Problem(Welletec.Resources.DatabaseConnectionParametersAreNotSet, statusCode: StatusCodes.Status400BadRequest);
		}

		if (string.IsNullOrEmpty(archive))
		{
			return Problem(Resources.DatabaseArchiveNameIsNotDefined, statusCode: StatusCodes.Status400BadRequest);
		}

		var locationInfo = new RepositoryLocation(location);

		if (string.IsNullOrEmpty(locationInfo.Parameters))
		{
			return Problem(Welletec.Resources.DatabaseConnectionParametersAreNotSet, statusCode: StatusCodes.Status400BadRequest);
		}

		// Same guard as create and update: restoring over the server's own database needs the
		// Maintenance state.
		var serverLocation = _ServerConfig.Repository.Location;

		if (!string.IsNullOrEmpty(serverLocation))
		{
			var serverRepositoryLocation = new RepositoryLocation(serverLocation);

			if (serverRepositoryLocation.IsSameDatabase(locationInfo) && _ServerManager.ServerState != ServerState.Maintenance)
			{
				return Problem(Resources.RestoringTheDatabaseIsAllowedOnlyInMaintenanceMode, statusCode: StatusCodes.Status400BadRequest);
			}
		}

		try
		{
			// The archive name and the location go to StartRestore, whose process id is then read
			// back through get-restore-description.
			var processId = _MaintenanceService.StartRestore(locationInfo, archive);
			return Ok(processId);
		}
		catch (Exception ex)
		{
			return Problem(ex.GetMessage(), statusCode: StatusCodes.Status500InternalServerError);
		}
	}

	[HttpPost("get-restore-description")]
	[Consumes(MediaTypeNames.Text.Plain)]
	[Produces(MediaTypeNames.Application.Json)]
	[ProducesResponseType(StatusCodes.Status200OK)]
	[ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status400BadRequest)]
	public ActionResult<RepositoryProcessDto> GetRestoreRepositoryDescription([FromBody] string processId)
	{
		// Mirrors the backup description endpoint but looks the id up through
		// GetRestoreDescription.
		if (string.IsNullOrEmpty(processId))
		{
			return Problem(Resources.ProcessIdIsNotDefined, statusCode: StatusCodes.Status400BadRequest);
		}

		var processDto = _MaintenanceService.GetRestoreDescription(processId);

		return Ok(processDto);
	}
}
