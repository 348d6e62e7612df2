/*
 * Empty API controller at /api/directory, guarded by the default authorization policy.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Welletec.Calculations.Web.Server.Features.Directory;

[Route("/api/directory")]
[ApiController]
[Authorize]
sealed class DirectoryController : ControllerBase
{
}
