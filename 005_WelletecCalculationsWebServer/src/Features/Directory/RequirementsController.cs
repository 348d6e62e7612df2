/*
 * Serves reading and editing of calculation requirements through POST endpoints: the two reads
 * need only a signed-in user, while create, update and delete also carry the admin attribute.
 * Writes go through DataIntegrityValidator before the shared Repository saves, and a failed check
 * returns a 422 validation problem without touching data. Lookups by id answer 404 when the
 * requirement is absent.
 */
using Welletec.Calculations.Web.DataModels;
using Welletec.Calculations.Web.Server.Repositories;
using Welletec.Calculations.Web.Server.Repositories.Entities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace Welletec.Calculations.Web.Server.Features.Directory;

/// <summary>
/// Требования расчётов. Изменять их может только администратор.
/// </summary>
[Route("/api/directory/requirements")]
[ApiController, Authorize]
internal sealed class RequirementsController(Repository repository, DataIntegrityValidator dataIntegrityValidator) : ControllerBase
{
    private readonly Repository _Repository = repository;
    private readonly DataIntegrityValidator _DataIntegrityValidator = dataIntegrityValidator;

    [HttpPost("get-by-id"), Produces("application/json")]
    [ProducesResponseType(200),
        ProducesResponseType(typeof(ProblemDetails), 404)]
    public async Task<ActionResult<RequirementDto>> GetRequirement([FromBody] IdentifiableEntityRequestDto request, CancellationToken cancellationToken)
    {
        var requirement = await _Repository.Requirements.FirstOrDefaultAsync(item => item.Id == request.Id, cancellationToken);
        if (requirement == null)
            return Problem(Resources.RequirementNotFoundInDirectory, statusCode: StatusCodes.Status404NotFound);

        return Ok(requirement.ToDto());
    }

    [HttpPost("find"), Produces("application/json")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<List<RequirementDto>>> Find([FromBody] FindRequirementsRequestDto request, CancellationToken cancellationToken)
    {
        // With inherited ones, the requirements of the whole path from the root are returned, root first.
        List<Guid> calculationIds = request.WithInherited
            ? (await _Repository.Calculations.GetFullPathAsync(request.CalculationId, cancellationToken)).ConvertAll(item => item.Id)
            : [request.CalculationId];

        var requirements = await _Repository.Requirements.Where(item => calculationIds.Contains(item.CalculationId)).ToListAsync(cancellationToken);

        // Sorting by position in the id list puts requirements in path order; for the path [root,
        // group, calc], the root's come first. OrderBy is stable, so requirements of one
        // calculation keep the order the query returned.
        return Ok(requirements.OrderBy(item => calculationIds.IndexOf(item.CalculationId)).Select(item => item.ToDto()).ToList());
    }

    [HttpPost("create"), Consumes("application/json")]
    [ProducesResponseType(200),
        ProducesResponseType(typeof(ValidationProblemDetails), 422)]
    [AuthorizeAdmin, ValidateModel]
    public async Task<ActionResult<Guid>> Create([FromBody] RequirementDto requirement, CancellationToken cancellationToken)
    {
        // The server always sets a fresh id, replacing any id the client sent, and does so before
        // validation so the validator sees the final value.
        requirement.Id = Guid.NewGuid();

        // Null is passed as the current requirement here, unlike Update, which passes the stored
        // entity.
        var modelState = await _DataIntegrityValidator.ValidateAsync(requirement, null, cancellationToken);
        if (!modelState.IsValid)
            return ValidationProblem(modelState);

        await _Repository.Requirements.AddAsync(requirement.ToEntity(), cancellationToken);
        await _Repository.SaveChangesAsync(cancellationToken);

        return Ok(requirement.Id);
    }

    [HttpPost("update"), Consumes("application/json")]
    [ProducesResponseType(200),
        ProducesResponseType(typeof(ProblemDetails), 404),
        ProducesResponseType(typeof(ValidationProblemDetails), 422)]
    [AuthorizeAdmin, ValidateModel]
    public async Task<ActionResult> Update([FromBody] RequirementDto requirement, CancellationToken cancellationToken)
    {
        var currentRequirement = await _Repository.Requirements.FirstOrDefaultAsync(item => item.Id == requirement.Id, cancellationToken);
        if (currentRequirement == null)
            return Problem(Resources.RequirementNotFoundInDirectory, statusCode: StatusCodes.Status404NotFound);

        var modelState = await _DataIntegrityValidator.ValidateAsync(requirement, currentRequirement, cancellationToken);
        if (!modelState.IsValid)
            return ValidationProblem(modelState);

        // The tracked entity is changed only after validation succeeds, so SaveChangesAsync writes
        // an update, and a rejected request leaves the entity untouched.
        currentRequirement.Fill(requirement);
        await _Repository.SaveChangesAsync(cancellationToken);

        return Ok();
    }

    [HttpPost("delete")]
    [ProducesResponseType(204)]
    [AuthorizeAdmin]
    public async Task<ActionResult> Delete(IdentifiableEntityRequestDto request, CancellationToken cancellationToken)
    {
        // The delete runs as one database statement without loading the entity; an unknown id
        // deletes nothing and still answers 204.
        await _Repository.Requirements.Where(item => item.Id == request.Id).ExecuteDeleteAsync(cancellationToken);
        return NoContent();
    }
}
