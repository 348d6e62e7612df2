/*
 * Serves a tree of calculations, each entry linked to its parent by ParentId, through POST
 * endpoints that read, filter, create, edit, delete, move and deep-copy entries via the shared
 * Repository. Reads look entries up by id and answer with a 404 problem when nothing matches.
 * Lists can be narrowed by the requirement rows stored for each calculation, and can include each
 * entry's path from GetPathAsync. Writes are admin-only: create and update must pass
 * DataIntegrityValidator before saving, and move rejects any target that would make an entry its
 * own ancestor. Copy walks the source subtree recursively, adding fresh rows for each calculation
 * with its parameters and requirements, and persists them all with one save.
 */
using System.ComponentModel.DataAnnotations;
using Welletec.Calculations.Web.DataModels;
using Welletec.Calculations.Web.Server.Repositories;
using Welletec.Calculations.Web.Server.Repositories.Entities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace Welletec.Calculations.Web.Server.Features.Directory;

/// <summary>
/// Every action needs an authenticated caller, and the actions that change data also carry
/// AuthorizeAdmin.
/// </summary>
[Route("/api/directory/calculations")]
[ApiController]
[Authorize]
internal sealed class CalculationsController: ControllerBase
{
    private readonly ILogger<CalculationsController> _Logger;
    private readonly Repository _Repository;
    /// <summary>
    /// Receives the incoming DTO together with either null (create) or the stored entity (update),
    /// and its model state decides whether the write goes ahead.
    /// </summary>
    private readonly DataIntegrityValidator _DataIntegrityValidator;

    public CalculationsController(
        ILogger<CalculationsController> logger,
        Repository repository,
        DataIntegrityValidator dataIntegrityValidator)
    {
        _Logger = logger;
        _Repository = repository;
        _DataIntegrityValidator = dataIntegrityValidator;
    }
    
    /// <summary>
    /// Determines weather particular calculation exists.
    /// </summary>
    [HttpPost("exists")]
    [Consumes("text/plain")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
    public async Task<ActionResult> Exists([FromBody]Guid id, CancellationToken cancellationToken)
    {
        // The id arrives as a plain-text body, and success is signalled by an empty 204 rather
        // than a payload.
        bool exists = await _Repository.Calculations.AnyAsync(item => item.Id == id, cancellationToken);
        
        if (!exists)
        {
            return Problem(
                statusCode: StatusCodes.Status404NotFound,
                detail: Resources.CalculationNotFoundInDirectory);
        }

        return NoContent();
    }

    /// <summary>
    /// Gets information about particular calculation.
    /// </summary>
    [HttpPost("get-single")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ProblemDetails),StatusCodes.Status404NotFound)]
    public async Task<ActionResult<CalculationDto>> GetSingle(
        [FromBody]CalculationRequestDto request,
        CancellationToken cancellationToken)
    {
        var calculation = await _Repository.Calculations.FirstOrDefaultAsync(item => item.Id == request.Id, cancellationToken);
        if (calculation == null)
        {
            return Problem(
                statusCode: StatusCodes.Status404NotFound,
                detail:Resources.CalculationNotFoundInDirectory);
        }

        var result = calculation.ToDto();

        // Any value other than true skips the extra path lookup, so the DTO is returned with
        // whatever Path ToDto gave it.
        if (request.WithPath == true)
        {
            var path = await _Repository.Calculations.GetPathAsync(calculation, cancellationToken);
            result.Path = path.ToDtoList();
        }
        
        return Ok(result);
    }
    
    [HttpPost("get-multiple")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
    public async Task<ActionResult<List<CalculationDto>>> GetMultiple(
        [FromBody] CalculationsRequestDto request,
        CancellationToken cancellationToken)
    {
        List<Calculation> calculations;

        // A null ParentId lists the root entries. A given ParentId must name an existing entry,
        // otherwise the caller gets a 404 instead of an empty list.
        if (request.ParentId is null)
        {
            calculations = await _Repository.Calculations
                .Where(item => item.ParentId == null)
                .ToListAsync(cancellationToken);
        }
        else
        {
            if (!await _Repository.Calculations.AnyAsync(item => item.Id == request.ParentId, cancellationToken))
            {
                return Problem(
                    statusCode: StatusCodes.Status404NotFound,
                    detail: Resources.CalculationNotFoundInDirectory);
            }
            
            calculations = await _Repository.Calculations
                .Where(item => item.ParentId == request.ParentId)
                .ToListAsync(cancellationToken);
        }

        // A calculation is kept when it has no requirement rows at all, or when at least one of
        // its requirements whose name appears in the request has exactly the requested value.
        // Example: with rows A=1 and B=2, the request {A:1, B:5} keeps it because A matches. The
        // request {B:5} drops it because every named row differs, and {C:1} drops it because none
        // of its names are asked about.
        if (request.Requirements != null)
        {
            var calculationsToRemove = new List<Calculation>();
            
            foreach (var item in calculations.ToList())
            {
                // One requirements query runs for each listed calculation.
                var requirements =
                    await _Repository.Requirements.Where(requirement => requirement.CalculationId == item.Id).ToListAsync(
                        cancellationToken);

                if (requirements.Count == 0)
                    continue;
                
                var selectedRequirements = requirements.FindAll(requirement => request.Requirements.ContainsKey(requirement.Name));

                if (selectedRequirements.Count == 0)
                {
                    calculationsToRemove.Add(item);
                    continue;
                }
                
                if (selectedRequirements.All(requirement => request.Requirements[requirement.Name] != requirement.Value))
                {
                    calculationsToRemove.Add(item);
                }
            }

            foreach (var calculation in calculationsToRemove)
            {
                calculations.Remove(calculation);
            }
        }
        
        var result = calculations.ToDtoList();
        
        // Paths are fetched only when asked for, and then each remaining entry costs one
        // GetPathAsync call.
        if (request.WithPath != true)
        {
            return Ok(result);
        }
        
        foreach (var item in calculations)
        {
            // Both lists come from the same filtered entities, so the lookup by Id finds a DTO for
            // each one, which the null-forgiving operator below relies on.
            var dto = result.Find(calculation => calculation.Id == item.Id);

            dto!.Path = (await _Repository.Calculations.GetPathAsync(item, cancellationToken)).ToDtoList();            
        }

        return Ok(result);
    }

    [HttpPost("create")]
    [AuthorizeAdmin]
    [ValidateModel]
    [Consumes("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ValidationProblemDetails), StatusCodes.Status422UnprocessableEntity)]
    public async Task<ActionResult<Guid>> Create([FromBody] CalculationDto calculation, CancellationToken cancellationToken)
    {
        // Any Id sent by the client is replaced, so the Guid returned in the 200 response is how
        // the caller learns the new entry's key.
        calculation.Id = Guid.NewGuid();

        // Null as the current entity marks this as a new record for the validator. A failed check
        // returns a validation problem, and nothing is added.
        var modelState = await _DataIntegrityValidator.ValidateAsync(calculation, null, cancellationToken);

        if (!modelState.IsValid)
        {
            return ValidationProblem(modelState);
        }

        await _Repository.Calculations.AddAsync(calculation.ToEntity(), cancellationToken);
        
        await _Repository.SaveChangesAsync(cancellationToken);

        return Ok(calculation.Id);
    }
    
    [HttpPost("update")]
    [AuthorizeAdmin]
    [ValidateModel]
    [Consumes("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ValidationProblemDetails), StatusCodes.Status422UnprocessableEntity)]
    public async Task<ActionResult> Update([FromBody] CalculationDto calculation, CancellationToken cancellationToken)
    {
        var currentCalc = await _Repository.Calculations.FirstOrDefaultAsync(item => item.Id == calculation.Id, cancellationToken);

        if (currentCalc == null)
        {
            return Problem(
                statusCode: StatusCodes.Status404NotFound,
                detail:Resources.CalculationNotFoundInDirectory);
        }

        // The stored entity is handed to the validator along with the incoming values, and the
        // entity is changed only after this check succeeds.
        var modelState = await _DataIntegrityValidator.ValidateAsync(calculation, currentCalc, cancellationToken);

        if (!modelState.IsValid)
        {
            return ValidationProblem(modelState);
        }
            
        // Fill writes the DTO's values into the loaded entity, and SaveChangesAsync then persists
        // them. On a validation failure neither of them runs.
        currentCalc.Fill(calculation);

        await _Repository.SaveChangesAsync(cancellationToken);
            
        return Ok();
    }
    
    [HttpPost("delete")]
    [AuthorizeAdmin]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    public async Task<ActionResult> Delete(IdentifiableEntityRequestDto request, CancellationToken cancellationToken)
    {
        // ExecuteDeleteAsync sends the delete straight to the database without SaveChangesAsync.
        // An unknown id still gets 204, because the count of deleted rows is ignored.
        await _Repository.Calculations.Where(c => c.Id == request.Id).ExecuteDeleteAsync(cancellationToken);
        return NoContent();
    }

    [HttpPost("move")]
    [AuthorizeAdmin]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status400BadRequest)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
    public async Task<ActionResult<CalculationDto>> Move(
        [FromBody] CopyOrMoveCalculationRequestDto request,
        CancellationToken cancellationToken)
    {
        var calculation =
            await _Repository.Calculations.FirstOrDefaultAsync(item => item.Id == request.CalculationId, cancellationToken);

        if (calculation == null)
        {
            return Problem(
                statusCode: StatusCodes.Status404NotFound,
                detail:Resources.CalculationNotFoundInDirectory);
        }

        // The target parent must exist, so this endpoint always moves an entry under another entry
        // and never to the root.
        var newParent = await _Repository.Calculations.FirstOrDefaultAsync(item => item.Id == request.NewParentCalculationId,
                cancellationToken);
        if (newParent == null)
        {
            return Problem(
                statusCode: StatusCodes.Status404NotFound,
                detail:Resources.ParentCalculationNotFoundInDirectory);
        }

        // An entry moved under itself or under one of its descendants would close a loop of
        // parents and leave the root.
        if (newParent.Id == calculation.Id || (await _Repository.Calculations.GetPathAsync(newParent, cancellationToken)).Any(item => item.Id == calculation.Id))
        {
            return Problem(
                statusCode: StatusCodes.Status400BadRequest,
                detail:Resources.CalculationCannotBeMovedUnderItself);
        }

        // Only this entry's parent link changes. Its descendants keep pointing at it, so the whole
        // subtree moves along with it.
        calculation.ParentId = request.NewParentCalculationId;
        
        await _Repository.SaveChangesAsync(cancellationToken);

        // The response DTO is built without a Path.
        var result = calculation.ToDto();
        return Ok(result);
    }
    
    [HttpPost("copy")]
    [AuthorizeAdmin]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
    public async Task<ActionResult<CalculationDto>> Copy(
        [FromBody] CopyOrMoveCalculationRequestDto request,
        CancellationToken cancellationToken)
    {
        if (!await _Repository.Calculations.AnyAsync(item => item.Id == request.CalculationId, cancellationToken))
        {
            return Problem(
                statusCode: StatusCodes.Status404NotFound,
                detail:Resources.CalculationNotFoundInDirectory);
        }
        
        if (!await _Repository.Calculations.AnyAsync(item => item.Id == request.NewParentCalculationId,
                cancellationToken))
        {
            return Problem(
                statusCode: StatusCodes.Status404NotFound,
                detail:Resources.ParentCalculationNotFoundInDirectory);
        }

        // Both ids were checked above, so CopyTo finds the source and returns the id of the new
        // top entry rather than Guid.Empty.
        var newCalculationId = await CopyTo(
            request.CalculationId,
            request.NewParentCalculationId,
            cancellationToken);
        
        // Up to this point the whole copied subtree has only been added, and this single save
        // writes all of it together.
        await _Repository.SaveChangesAsync(cancellationToken);
        
        // The copy is read back after saving so the response reflects the stored row. If CopyTo
        // returned Guid.Empty, this lookup finds nothing and leads to the 404 below.
        var calculation =
            await _Repository.Calculations.FirstOrDefaultAsync(item => item.Id == newCalculationId, cancellationToken);

        if (calculation == null)
        {
            return Problem(
                statusCode: StatusCodes.Status404NotFound,
                detail:Resources.CalculationNotFoundInDirectory);
        }
        
        var result = calculation.ToDto();
        return Ok(result);
    }

    /// <summary>
    /// Copies one calculation under newParentId with a fresh id, then copies its parameter and
    /// requirement rows pointed at that new id, then recurses into each child with the new id as
    /// the parent. Rows are only added, not saved, so the caller must call SaveChangesAsync
    /// afterwards. Returns the new id, or Guid.Empty when calculationId matches nothing.
    /// </summary>
    private async Task<Guid> CopyTo(
        Guid calculationId,
        Guid newParentId,
        CancellationToken cancellationToken)
    {
        var calculation =
            await _Repository.Calculations.FirstOrDefaultAsync(item => item.Id == calculationId, cancellationToken);

        if (calculation != null)
        {
            var newCalculationId = Guid.NewGuid();
            // The copy is built from the source's DTO, given a fresh Id and the new parent, and
            // added as an entity.
            var newItem = calculation.ToDto();

            newItem.Id = newCalculationId;
            newItem.ParentId = newParentId;
            
            await _Repository.Calculations.AddAsync(newItem.ToEntity(), cancellationToken);

            var parameters = await _Repository.Parameters
                .Where(item => item.CalculationId == calculationId)
                .ToListAsync(cancellationToken);

            foreach (var param in parameters)
            {
                var newParamId = Guid.NewGuid();
                // Each parameter copy gets its own new Guid and is re-pointed at the copied
                // calculation. The requirement loop below does the same for requirements.
                var newParam = param.ToDto();
                newParam.Id = newParamId;
                newParam.CalculationId = newCalculationId;
                await _Repository.Parameters.AddAsync(newParam.ToEntity(), cancellationToken);
            }

            var requirements = await _Repository.Requirements
                .Where(item => item.CalculationId == calculationId)
                .ToListAsync(cancellationToken);

            foreach (var req in requirements)
            {
                var newReqId = Guid.NewGuid();
                var newRequirement = req.ToDto();
                newRequirement.Id = newReqId;
                newRequirement.CalculationId = newCalculationId;
                await _Repository.Requirements.AddAsync(newRequirement.ToEntity(), cancellationToken);
            }

            // Children are queried from the database, where the rows added during this walk do not
            // yet exist. So copying an entry under one of its own descendants never picks up its
            // own fresh copy and does not recurse without end.
            var children = await _Repository.Calculations.Where(item => item.ParentId == calculationId).ToListAsync(cancellationToken);

            foreach (var child in children)
            {
                await CopyTo(child.Id, newCalculationId, cancellationToken);
            }
            
            return newCalculationId;
        }

        return Guid.Empty;
    }
}
