using Welletec.Calculations.Web.DataModels;
using Welletec.Calculations.Web.Server.Repositories;
using Welletec.Calculations.Web.Server.Repositories.Entities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Text.Json;

namespace Welletec.Calculations.Web.Server.Features.Directory;

/// <summary>
/// Контроллер таблиц.
/// </summary>
[Route("/api/directory/tables")]
[ApiController]
[Authorize]
internal sealed class TablesController : ControllerBase
{
    /// <summary>
    /// Логгер.
    /// </summary>
    private readonly ILogger<TablesController> _Logger;

    /// <summary>
    /// Репозиторий.
    /// </summary>
    private readonly Repository _Repository;

    /// <summary>
    /// Валидатор целостности в данных.
    /// </summary>
    private readonly DataIntegrityValidator _DataIntegrityValidator;

    /// <summary>
    /// Инициализирует новый экземпляр класса <see cref="TablesController"/>.
    /// </summary>
    /// <param name="logger">Логгер.</param>
    /// <param name="repository">Репозиторий.</param>
    /// <param name="dataIntegrityValidator">Валидатор целостности в данных.</param>
    public TablesController(ILogger<TablesController> logger, Repository repository, DataIntegrityValidator dataIntegrityValidator)
    {
        _Logger = logger;
        _Repository = repository;
        _DataIntegrityValidator = dataIntegrityValidator;
    }



    /// <summary>
    /// Запрашивает все таблицы.
    /// </summary>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Записи таблиц.</returns>
    [HttpPost("get-all")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<List<TableDto>>> GetAll(CancellationToken cancellationToken)
    {
        List<Table> tables = await _Repository.Tables.ToListAsync(cancellationToken);
        return Ok(tables.ToDtoList());
    }

    /// <summary>
    /// Запрашивает таблицы для расчета.
    /// </summary>
    /// <param name="request">Запрос на получение таблиц.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Записи таблиц.</returns>
    [HttpPost("find")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<List<TableDto>>> Find([FromBody] FindTablesRequestDto request, CancellationToken cancellationToken)
    {
        // An empty id or an unknown calculation yields an empty list with status 200, not 404, so
        // callers can't tell a missing calculation from one with no tables.
        if (request.CalculationId == Guid.Empty ||
            !await _Repository.Calculations.AnyAsync(item => item.Id == request.CalculationId, cancellationToken))
        {
            return Ok(new List<TableDto>());
        }

        // Only parameters whose value comes from a table and whose source is set are read; each
        // source is a JSON string holding a table reference.
        List<string> sources = await _Repository.Parameters.Where(item => item.CalculationId == request.CalculationId &&
        item.ValueSourceType == ValueSourceType.Table && item.ValueSource != null).Select(item => item.ValueSource!).ToListAsync(cancellationToken);

        // The full path is assumed to run from the root down to the requested calculation, so the
        // last item is the one already queried above.
        if (request.WithInherited)
        {
            List<Calculation> calculations = await _Repository.Calculations.GetFullPathAsync(request.CalculationId, cancellationToken);
            List<CalculationDto> calculationsDto = calculations.ToDtoList();

            // Отбрасываем последний расчет, так как он уже обработан.
            List<CalculationDto> parentCalculations = calculationsDto.Take(calculationsDto.Count - 1).ToList();
            // Parents are taken from the end of the path, nearest parent first, one query per
            // ancestor; for a path of 4 calculations this makes 3 extra queries.
            while (parentCalculations.Count > 0)
            {
                Guid calculationId = parentCalculations[^1].Id;
                List<string> parentSources = await _Repository.Parameters.Where(item => item.CalculationId == calculationId &&
                item.ValueSourceType == ValueSourceType.Table && item.ValueSource != null).Select(item => item.ValueSource!).ToListAsync(cancellationToken);
                // Sources from every level go into one list; duplicates are removed later by the
                // id set.
                sources.AddRange(parentSources);

                parentCalculations = parentCalculations.Take(parentCalculations.Count - 1).ToList();
            }
        }

        // A set, so a table referenced by several parameters or ancestors is fetched and returned
        // once.
        HashSet<Guid> tablesIds = [];
        foreach (string source in sources)
        {
            // A malformed JSON source throws here and fails the whole request; a literal "null"
            // source gives null and is skipped.
            TableValueSourceDto? tableSource = JsonSerializer.Deserialize<TableValueSourceDto>(source);
            if (tableSource == null || tableSource.TableId == Guid.Empty)
            {
                continue;
            }

            tablesIds.Add(tableSource.TableId);
        }

        // Ids that no longer match a table, for example after deletion, are silently dropped from
        // the result.
        List<Table> tables = await _Repository.Tables.Where(item => tablesIds.Contains(item.Id)).ToListAsync(cancellationToken);
        return Ok(tables.ToDtoList());
    }

    /// <summary>
    /// Запрашивает таблицу по идентификатору.
    /// </summary>
    /// <param name="request">Запрос на получение таблицы.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Результат выполнения запроса на получение таблицы.</returns>
    /// <response code="200">Запрашиваемая таблица.</response>
    /// <response code="404">Если таблица не найдена.</response>
    [HttpPost("get-by-id")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    [ProducesResponseType(typeof(ProblemDetails), 404)]
    public async Task<ActionResult<TableDto>> GetTable(IdentifiableEntityRequestDto request, CancellationToken cancellationToken)
    {
        Table? table = await _Repository.Tables.FirstOrDefaultAsync(item => item.Id == request.Id, cancellationToken);
        if (table == null)
        {
            return Problem(Resources.TableNotFoundInDirectory, statusCode: StatusCodes.Status404NotFound);
        }

        return Ok(table.ToDto());
    }

    /// <summary>
    /// Создает таблицу.
    /// </summary>
    /// <param name="table">Создаваемая таблица.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Результат выполнения запроса.</returns>
    /// <response code="200">Таблица создана.</response>
    /// <response code="401">У текущего пользователя нет прав на создание таблиц.</response>
    /// <response code="422">Если данные не прошли валидацию.</response>
    [HttpPost("create")]
    [Consumes("application/json")]
    [ProducesResponseType(200)]
    [ProducesResponseType(typeof(ValidationProblemDetails), 422)]
    [AuthorizeAdmin]
    [ValidateModel]
    public async Task<ActionResult<Guid>> Create([FromBody] TableDto table, CancellationToken cancellationToken)
    {
        // A null body returns 404 with the table-not-found message rather than a validation error.
        if (table == null)
        {
            return Problem(Resources.TableNotFoundInDirectory, statusCode: StatusCodes.Status404NotFound);
        }

        // Any id sent by the client is overwritten, so creation never reuses or collides with an
        // existing id; the validator sees the new id.
        table.Id = Guid.NewGuid();
        // Passing null as the current table marks this as a creation for the integrity check.
        var modelState = await _DataIntegrityValidator.ValidateAsync(table, null, cancellationToken);
        if (!modelState.IsValid)
        {
            return ValidationProblem(modelState);
        }

        await _Repository.Tables.AddAsync(table.ToEntity(), cancellationToken);
        await _Repository.SaveChangesAsync(cancellationToken);

        return Ok(table.Id);
    }

    /// <summary>
    /// Изменяет таблицу.
    /// </summary>
    /// <param name="table">Изменяемая таблица.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Результат выполнения запроса.</returns>
    /// <response code="200">Таблица изменена.</response>
    /// <response code="401">У текущего пользователя нет прав на изменение таблиц.</response>
    /// <response code="404">Таблица для изменения не найдена.</response>
    /// <response code="422">Если данные не прошли валидацию.</response>
    [HttpPost("update")]
    [Consumes("application/json")]
    [ProducesResponseType(200)]
    [ProducesResponseType(typeof(ProblemDetails), 404)]
    [ProducesResponseType(typeof(ValidationProblemDetails), 422)]
    [AuthorizeAdmin]
    [ValidateModel]
    public async Task<ActionResult> Update([FromBody] TableDto table, CancellationToken cancellationToken)
    {
        // The lookup uses the tracked entity, so changes made by Fill are saved by
        // SaveChangesAsync without an explicit Update call.
        Table? currentTable = await _Repository.Tables.FirstOrDefaultAsync(item => item.Id == table.Id, cancellationToken);
        if (currentTable == null)
        {
            return Problem(Resources.TableNotFoundInDirectory, statusCode: StatusCodes.Status404NotFound);
        }

        // Integrity validation runs against the stored table before anything is changed; on
        // failure the entity is left untouched.
        var modelState = await _DataIntegrityValidator.ValidateAsync(table, currentTable, cancellationToken);
        if (!modelState.IsValid)
        {
            return ValidationProblem(modelState);
        }

        currentTable.Fill(table);
        await _Repository.SaveChangesAsync(cancellationToken);

        return Ok();
    }

    /// <summary>
    /// Удаляет таблицу.
    /// </summary>
    /// <param name="request">Запрос на удаление таблицы.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Результат выполнения запроса.</returns>
    /// <response code="204">Таблица удалена.</response>
    /// <response code="401">У текущего пользователя нет прав на удаление таблиц.</response>
    [HttpPost("delete")]
    [ProducesResponseType(204)]
    [AuthorizeAdmin]
    public async Task<ActionResult> Delete(IdentifiableEntityRequestDto request, CancellationToken cancellationToken)
    {
        // The delete runs straight in the database, bypassing the change tracker; an unknown id
        // still returns 204.
        await _Repository.Tables.Where(c => c.Id == request.Id).ExecuteDeleteAsync(cancellationToken);
        return NoContent();
    }
}
