/*
 * Serves the parameter directory through POST endpoints: finding parameters by calculation or by
 * the table they read from, fetching one by id, and creating, updating, deleting and swapping the
 * order of parameters. Each action reads and writes through the injected Repository, querying its
 * Parameters and Calculations sets with Entity Framework Core and persisting with
 * SaveChangesAsync. Create, Update and Swap first run DataIntegrityValidator on the incoming DTO
 * against the current entity, and save only when the returned model state is valid. Find can
 * attach calculation paths and merge in parameters of ancestor calculations, renumbering order
 * steps when paths are not requested.
 */
using Welletec.Calculations.Web.DataModels;
using Welletec.Calculations.Web.Server.Repositories;
using Welletec.Calculations.Web.Server.Repositories.Entities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Welletec.Calculations.Web.Server.Features.Directory;

/// <summary>
/// Every action sits under this route and needs an authenticated user; the create, update, delete
/// and swap actions also carry AuthorizeAdmin.
/// </summary>
[Route("/api/directory/parameters")]
[ApiController, Authorize]
internal sealed class ParametersController(ILogger<ParametersController> logger,
    Repository repository,
    DataIntegrityValidator dataIntegrityValidator) : ControllerBase
{
    private readonly ILogger<ParametersController> _Logger = logger;
    private readonly Repository _Repository = repository;
    private readonly DataIntegrityValidator _DataIntegrityValidator = dataIntegrityValidator;

    [HttpPost("find"), Produces("application/json")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<List<ParameterDto>>> Find([FromBody] FindParametersRequestDto request, CancellationToken cancellationToken)
    {
        // A non-empty UsingTableId takes precedence: CalculationId and WithInherited are then
        // ignored, and the results are returned without sorting.
        if (request.UsingTableId != Guid.Empty)
        {
            if (!await _Repository.Tables.AnyAsync(item => item.Id == request.UsingTableId, cancellationToken))
                return Ok(new List<ParameterDto>());

            // The match is textual: ValueSource must begin with a JSON object whose first property
            // is tableId holding this Guid in its default hyphenated form, as in
            // {"tableId":"<guid>", so other property orders or Guid formats are not found.
            var searchTableId = $"{{\"tableId\":\"{request.UsingTableId}\"";
            var usingTableParameters = await _Repository.Parameters
                .Where(item => item.ValueSourceType == ValueSourceType.Table && item.ValueSource.StartsWith(searchTableId))
                .ToListAsync(cancellationToken);
            var resultParameters = usingTableParameters.Select(item => item.ToDto()).ToList();
            if (request.WithPaths)
            {
                // Each parameter costs one further path query, since parameters from one table can
                // belong to different calculations.
                foreach (var parameter in resultParameters)
                {
                    var path = await _Repository.Calculations.GetFullPathAsync(parameter.CalculationId, cancellationToken);
                    parameter.Path = path.ToDtoList();
                }
            }
            return Ok(resultParameters);
        }

        // A missing or unknown calculation yields an empty list rather than a 404.
        if (request.CalculationId == Guid.Empty || !await _Repository.Calculations.AnyAsync(item => item.Id == request.CalculationId, cancellationToken))
            return Ok(new List<ParameterDto>());

        var parameters = await _Repository.Parameters.Where(item => item.CalculationId == request.CalculationId).ToListAsync(cancellationToken);
        var result = parameters.Select(item => item.ToDto()).ToList();

        // With neither flag set, only the calculation's own parameters are returned, sorted, with
        // no path lookup.
        if (request != null && !request.WithInherited && !request.WithPaths)
        {
            result.Sort((first, second) => first.CompareTo(second));
            return Ok(result);
        }

        // The path is treated as root first with the requested calculation last, since the code
        // below takes every entry but the last as its ancestors.
        var calculations = await _Repository.Calculations.GetFullPathAsync(request.CalculationId, cancellationToken);
        var calculationsDto = calculations.ToDtoList();
        foreach (var parameter in result)
            parameter.Path = [.. calculationsDto];
        if (request.WithInherited && calculationsDto.Count > 1)
        {
            List<CalculationDto> parentCalculations = [.. calculationsDto.Take(calculationsDto.Count - 1)];
            // Walks from the nearest parent up to the root. For path [A, B, C] requested for C,
            // B's parameters are inserted first, then A's ahead of them, giving A, B, C before
            // sorting; each inherited DTO's Path ends at the calculation that owns it.
            do
            {
                var calculationId = parentCalculations[^1].Id;
                var inheritedParameters = await _Repository.Parameters.Where(item => item.CalculationId == calculationId).OrderBy(item => item.OrderStep).ToListAsync(cancellationToken);
                var parametersDto = inheritedParameters.Select(item =>
                {
                    var dto = item.ToDto();
                    dto.Path = [.. parentCalculations];
                    return dto;
                }).ToList();

                // Inserting at index 0 keeps ancestors nearer the root in front of those below
                // them.
                result.InsertRange(0, parametersDto);

                // Dropping the last entry moves one level up; the loop ends once the root has been
                // handled.
                parentCalculations = [.. parentCalculations.Take(parentCalculations.Count - 1)];
            } while (parentCalculations.Count > 0);
        }


        // Own and inherited parameters are sorted together, using ParameterDto's CompareTo.
        result.Sort((first, second) => first.CompareTo(second));

        // OrderStep is renumbered from 0 within each consecutive run of the same ValueSource type,
        // only in the returned DTOs and never saved. Types Calculation, Calculation, Table,
        // Calculation get 0, 1, 0, 0.
        if (!request.WithPaths)
        {
            int orderStep = 0;
            // Starting at Calculation means a leading Calculation run also starts at 0 without a
            // reset.
            ValueSourceType? lastValueType = ValueSourceType.Calculation;
            foreach (var parameter in result)
            {
                if (lastValueType != parameter.ValueSource.Type)
                {
                    orderStep = 0;
                    lastValueType = parameter.ValueSource.Type;
                }
                parameter.OrderStep = orderStep;
                // Paths were only kept for sorting and are left out of the response when not
                // requested.
                parameter.Path = null;
                orderStep++;
            }
        }

        return Ok(result);
    }

    [HttpPost("get-by-id"), Produces("application/json")]
    [ProducesResponseType(200),
        ProducesResponseType(typeof(ProblemDetails), 404)]
    public async Task<ActionResult<ParameterDto>> GetParameter([FromBody] IdentifiableEntityRequestDto request, [FromQuery] bool? withPath, CancellationToken cancellationToken)
    {
        var parameter = await _Repository.Parameters.FirstOrDefaultAsync(item => item.Id == request.Id, cancellationToken);
        if (parameter == null)
            return Problem(Resources.ParameterNotFoundInDirectory, statusCode: StatusCodes.Status404NotFound);

        var result = parameter.ToDto();
        // An omitted withPath counts as false.
        if (!(withPath ?? false))
            return Ok(result);

        var path = await _Repository.Calculations.GetFullPathAsync(parameter.CalculationId, cancellationToken);
        result.Path = path.ToDtoList();

        return Ok(result);
    }

    [HttpPost("create"), Consumes("application/json")]
    [ProducesResponseType(200),
        ProducesResponseType(typeof(ValidationProblemDetails), 422)]
    [AuthorizeAdmin, ValidateModel]
    public async Task<ActionResult<Guid>> Create([FromBody] ParameterDto parameter, CancellationToken cancellationToken)
    {
        if (parameter == null)
            return Problem(Resources.ParameterNotFoundInDirectory, statusCode: StatusCodes.Status404NotFound);

        // The server always assigns a new id, so any id sent by the client is ignored.
        parameter.Id = Guid.NewGuid();

        // Passing null as the current entity validates the DTO as a new parameter.
        var modelState = await _DataIntegrityValidator.ValidateAsync(parameter, null, cancellationToken);
        if (!modelState.IsValid)
            return ValidationProblem(modelState);

        await _Repository.Parameters.AddAsync(parameter.ToEntity(), cancellationToken);
        await _Repository.SaveChangesAsync(cancellationToken);

        return Ok(parameter.Id);
    }

    [HttpPost("update"), Consumes("application/json")]
    [ProducesResponseType(200),
        ProducesResponseType(typeof(ProblemDetails), 404),
        ProducesResponseType(typeof(ValidationProblemDetails), 422)]
    [AuthorizeAdmin, ValidateModel]
    public async Task<ActionResult> Update([FromBody] ParameterDto parameter, CancellationToken cancellationToken)
    {
        var currentParameter = await _Repository.Parameters.FirstOrDefaultAsync(item => item.Id == parameter.Id, cancellationToken);
        if (currentParameter == null)
            return Problem(Resources.ParameterNotFoundInDirectory, statusCode: StatusCodes.Status404NotFound);

        var modelState = await _DataIntegrityValidator.ValidateAsync(parameter, currentParameter, cancellationToken);
        if (!modelState.IsValid)
            return ValidationProblem(modelState);

        // Fill copies the DTO onto the tracked entity, so SaveChangesAsync writes the change.
        currentParameter.Fill(parameter);
        await _Repository.SaveChangesAsync(cancellationToken);

        return Ok();
    }

    [HttpPost("delete")]
    [ProducesResponseType(204)]
    [AuthorizeAdmin]
    public async Task<ActionResult> Delete(IdentifiableEntityRequestDto request, CancellationToken cancellationToken)
    {
        // Runs a set-based delete in the database without loading the entity, and returns 204 even
        // when no row matched.
        await _Repository.Parameters.Where(c => c.Id == request.Id).ExecuteDeleteAsync(cancellationToken);
        return NoContent();
    }
    #region Swap

    [HttpPost("swap"), Produces("application/json")]
    [ProducesResponseType(200),
        ProducesResponseType(typeof(ProblemDetails), 404),
        ProducesResponseType(typeof(ValidationProblemDetails), 422)]
    [AuthorizeAdmin]
    public async Task<ActionResult<List<int>>> Swap([FromBody] SwapParametersRequestDto request, CancellationToken cancellationToken)
    {
        var sourceParameter = await _Repository.Parameters.FirstOrDefaultAsync(item => item.Id == request.SourceParameterId, cancellationToken);
        if (sourceParameter == null)
            return Problem(Resources.ParameterNotFoundInDirectory, statusCode: StatusCodes.Status404NotFound);

        var targetParameter = await _Repository.Parameters.FirstOrDefaultAsync(item => item.Id == request.TargetParameterId, cancellationToken);
        if (targetParameter == null)
            return Problem(Resources.ParameterNotFoundInDirectory, statusCode: StatusCodes.Status404NotFound);

        var changedSourceParameter = sourceParameter.ToDto();
        changedSourceParameter.OrderStep = targetParameter.OrderStep;
        var changedTargetParameter = targetParameter.ToDto();
        // sourceParameter is the entity, whose OrderStep is still the original value because only
        // the DTO was changed above.
        changedTargetParameter.OrderStep = sourceParameter.OrderStep;

        // Both changed parameters are validated before either entity is filled, so a failure
        // leaves both entities and the database unchanged.
        var modelState = await _DataIntegrityValidator.ValidateAsync(changedSourceParameter, sourceParameter, cancellationToken);
        if (!modelState.IsValid)
            return ValidationProblem(modelState);
        modelState = await _DataIntegrityValidator.ValidateAsync(changedTargetParameter, targetParameter, cancellationToken);
        if (!modelState.IsValid)
            return ValidationProblem(modelState);

        sourceParameter.Fill(changedSourceParameter);
        targetParameter.Fill(changedTargetParameter);

        // One SaveChangesAsync writes both new order steps together.
        await _Repository.SaveChangesAsync(cancellationToken);

        // Returns the new order steps as source, then target: if source had 2 and target 5, the
        // response is [5, 2].
        return Ok(new List<int> { sourceParameter.OrderStep, targetParameter.OrderStep });
    }

    #endregion
}
