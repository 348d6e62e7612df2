/*
 * Admin endpoints, guarded by AuthorizeAdmin, for listing, looking up, starting and stopping the
 * operations held by OperationsManager. Every action is a POST, and the single-operation actions
 * read an Id from the JSON body. Each of those actions looks the operation up first and answers
 * with a 404 ProblemDetails when the Id is unknown. Start builds a fresh execution context on each
 * call and passes it to the operation; Stop needs no context.
 */
using Welletec.Calculations.Web.DataModels;
using Microsoft.AspNetCore.Mvc;

namespace Welletec.Calculations.Web.Server.Features.Directory;

[Route("/api/directory/maintenance")]
[ApiController]
[AuthorizeAdmin]
sealed class MaintenanceController : ControllerBase
{
    /// <summary>
    /// Registry every action reads from; GetOperation yields null for an unknown Id.
    /// </summary>
    private readonly OperationsManager _OperationsManager;
    /// <summary>
    /// Builds the context that each Start call hands to its operation.
    /// </summary>
    private readonly OperationExecutionContextFactory _OperationExecutionContextFactory;

    public MaintenanceController(
        OperationsManager operationsManager,
        OperationExecutionContextFactory operationExecutionContextFactory)
    {
        _OperationsManager = operationsManager;
        _OperationExecutionContextFactory = operationExecutionContextFactory;
    }

    /// <summary>
    /// Получить все операции
    /// </summary>
    [HttpPost("operations/get-all")]
    [ProducesResponseType(200)]
    public ActionResult<List<OperationDto>> GetOperations()
    {
        var operations = _OperationsManager.GetOperations();

        // Maps each operation to its DTO in list order; an empty list becomes an empty JSON array.
        var result = operations.ConvertAll(operation => operation.ToDto());
        return Ok(result);
    }

    /// <summary>
    /// Получить операцию по Id
    /// </summary>
    [HttpPost("operations/get-single")]
    [ProducesResponseType(200)]
    [ProducesResponseType(typeof(ProblemDetails), 404)]
    public ActionResult<OperationDto> GetOperationsById([FromBody] IdentifiableEntityRequestDto request)
    {
        var operation = _OperationsManager.GetOperation(request.Id);
        if (operation is null)
        {
            // Localized message sent as the ProblemDetails detail with status 404.
            return Problem(Resources.OperationNotFound, statusCode: StatusCodes.Status404NotFound);
        }

        return Ok(operation.ToDto());
    }

    /// <summary>
    /// Запустить операцию
    /// </summary>
    [HttpPost("operations/start")]
    [ProducesResponseType(204)]
    [ProducesResponseType(typeof(ProblemDetails), 404)]
    public async Task<ActionResult> Start(
        [FromBody] IdentifiableEntityRequestDto request,
        CancellationToken cancellationToken)
    {
        var operation = _OperationsManager.GetOperation(request.Id);
        if (operation is null)
        {
            return Problem(Resources.OperationNotFound, statusCode: StatusCodes.Status404NotFound);
        }

        // Created only after the lookup succeeds, so an unknown Id never builds a context; the
        // request's token can cancel the creation.
        var context = await _OperationExecutionContextFactory.CreateAsync(cancellationToken);
        // Start is not awaited; 204 is returned as soon as it returns.
        operation.Start(context);
        return NoContent();
    }

    /// <summary>
    /// Остановить выполнение операции
    /// </summary>
    [HttpPost("operations/stop")]
    [ProducesResponseType(204)]
    [ProducesResponseType(typeof(ProblemDetails), 400)]
    public ActionResult Stop([FromBody] IdentifiableEntityRequestDto request)
    {
        var operation = _OperationsManager.GetOperation(request.Id);
        if (operation is null)
        {
            return Problem(Resources.OperationNotFound, statusCode: StatusCodes.Status404NotFound);
        }

        operation.Stop();
        return NoContent();
    }
}
