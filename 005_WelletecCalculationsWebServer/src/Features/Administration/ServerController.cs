/*
 * Exposes admin-only HTTP endpoints that move the server between normal and maintenance mode
 * through the injected ServerManager. Each endpoint first reads the current ServerState and
 * rejects a request made from the wrong state with a 400 problem response. A switch is therefore
 * only attempted from Normal to Maintenance or from Maintenance to Normal. A successful switch
 * returns 204 with no body.
 */
using Welletec.Common.Web.Swagger;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Welletec.Calculations.Web.Server.Features.Administration;

[Route("/api/administration/server")]
[ApiController]
[AuthorizeAdmin]
[SwaggerExclude]
[SwaggerTag("Administration")]
class ServerController : ControllerBase
{
    private readonly ServerManager _ServerManager;

    public ServerController(ServerManager serverManager)
    {
        _ServerManager = serverManager;
    }

    [HttpPost("switch-to-maintenance-mode")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status400BadRequest)]
    public async Task<ActionResult> SwitchToMaintenanceMode()
    {
        // Any state other than Normal is refused, including a server already in Maintenance.
        if (_ServerManager.ServerState != ServerState.Normal)
            return Problem(Resources.OnlyServerThatIsInNormalModeCanBePutIntoMaintenanceMode, statusCode: StatusCodes.Status400BadRequest);

        // The 204 response is sent only after the switch task has completed.
        await _ServerManager.SwitchServerToMaintenanceModeAsync();

        return NoContent();
    }
    [HttpPost("switch-to-normal-mode")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status400BadRequest)]
    public async Task<ActionResult> SwitchToNormalMode()
    {
        if (_ServerManager.ServerState != ServerState.Maintenance)
            return Problem(Resources.OnlyServerThatIsInMaintenanceModeCanBePutIntoNormalMode, statusCode: StatusCodes.Status400BadRequest);

        await _ServerManager.SwitchServerToNormalModeAsync();

        return NoContent();
    }
}
