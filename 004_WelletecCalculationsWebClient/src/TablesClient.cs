using Welletec.Calculations.Web.DataModels;
using Welletec.Common.Web;
using Welletec.Common.Web.Extensions;

using System.Net.Http.Json;
using System.Text.Json;

namespace Welletec.Calculations.Web.Client;

/// <summary>
/// Клиент для работы с таблицами.
/// </summary>
public class TablesClient
{
    /// <summary>
    /// Shared template for every endpoint; each method clones it before appending a segment so the
    /// base path is never changed.
    /// </summary>
    private readonly UrlBuilder _BaseUrl;
    private readonly HttpClient _HttpClient;

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="httpClient">Используемый <see cref="HttpClient"/>.</param>
    public TablesClient(HttpClient httpClient)
    {
        // Relative path, so requests resolve against the BaseAddress of the injected HttpClient.
        _BaseUrl = UrlBuilder.Parse("api/directory/tables");
        _HttpClient = httpClient;
    }

    /// <summary>
    /// Возвращает список всех таблиц.
    /// </summary>
    /// <param name="request">Запрос на поиск таблиц.</param>
    /// <param name="cancellationToken"><see cref="CancellationToken"/>.</param>
    /// <returns>Список всех таблиц.</returns>
    /// <exception cref="WebApiClientException">Произошла ошибка при выполнении запроса к серверу.</exception>
    public async Task<List<TableDto>> GetAllAsync(FindTablesRequestDto request, CancellationToken cancellationToken = default)
    {
        // Every operation, reads included, is sent as POST with a JSON body to a named segment
        // under the tables path.
        var url = _BaseUrl.Clone().AddPathSegment("get-all");

        var response = await _HttpClient.PostAsJsonAsync(url, request, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }

        // A JSON null body gives an empty list rather than null, so callers never receive null.
        return await response.Content.ReadFromJsonAsync<List<TableDto>>(cancellationToken)
            ?? [];
    }

    /// <summary>
    /// Возвращает таблицу по идентификатору.
    /// </summary>
    /// <param name="tableId">Идентификатор таблицы.</param>
    /// <param name="cancellationToken"><see cref="CancellationToken"/>.</param>
    /// <returns>Данные таблицы либо null, если данных нет.</returns>
    public async Task<TableDto?> GetByIdAsync(Guid tableId, CancellationToken cancellationToken = default)
    {
        var url = _BaseUrl.Clone().AddPathSegment("get-by-id");

        var response = await _HttpClient.PostAsJsonAsync(url, new IdentifiableEntityRequestDto { Id = tableId }, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            // Only 404 maps to null; every other failed status still throws, so a null result
            // means the table was not found.
            if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return null;
            }

            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }

        // May still be null if the server answers success with a JSON null body.
        return await response.Content.ReadFromJsonAsync<TableDto>(cancellationToken);
    }

    /// <summary>
    /// Возвращает таблицы в соответствии с запросом.
    /// </summary>
    /// <param name="request">Запрос на поиск таблиц.</param>
    /// <param name="cancellationToken"><see cref="CancellationToken"/>.</param>
    /// <returns>Список таблиц.</returns>
    public async Task<List<TableDto>> FindAsync(FindTablesRequestDto request, CancellationToken cancellationToken = default)
    {
        var url = _BaseUrl.Clone().AddPathSegment("find");

        var response = await _HttpClient.PostAsJsonAsync(url, request, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }

        return await response.Content.ReadFromJsonAsync<List<TableDto>>(cancellationToken)
            ?? [];
    }

    /// <summary>
    /// Создает новую таблицу.
    /// </summary>
    /// <param name="table">Данные таблицы.</param>
    /// <param name="cancellationToken"><see cref="CancellationToken"/>.</param>
    public async Task CreateAsync(TableDto table, CancellationToken cancellationToken = default)
    {
        var url = _BaseUrl.Clone().AddPathSegment("create");

        var response = await _HttpClient.PostAsJsonAsync(url, table, cancellationToken);

        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }

        // The body is expected to be a JSON string holding the new id, e.g. "\"3f2a...\"", not a
        // bare GUID.
        var responseText = await response.Content.ReadAsStringAsync(cancellationToken);

        string? idString;
        try
        {
            // Throws on malformed JSON or a non-string token such as a number or object; a JSON
            // null yields null and fails the Guid parse below.
            idString = JsonSerializer.Deserialize<string>(responseText);
        }
        catch (Exception ex)
        {
            // Only the inner message is kept; the original exception is not attached as the inner
            // exception.
            throw new InvalidOperationException("Не удалось преобразовать ответ в строку. " + ex.Message);
        }

        if (Guid.TryParse(idString, out Guid id))
        {
            // The caller's object is mutated in place; on any failure above, table.Id keeps its
            // previous value.
            table.Id = id;
        }
        else
        {
            // Reached when the server reports success, so the table may already exist on the
            // server even though this throws.
            throw new InvalidOperationException("Не удалось преобразовать ответ в Guid.");
        }
    }

    /// <summary>
    /// Редактирует таблицу.
    /// </summary>
    /// <param name="table">Данные таблицы.</param>
    /// <param name="cancellationToken"><see cref="CancellationToken"/>.</param>
    public async Task UpdateAsync(TableDto table, CancellationToken cancellationToken = default)
    {
        var url = _BaseUrl.Clone().AddPathSegment("update");

        var response = await _HttpClient.PostAsJsonAsync(url, table, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }
    }

    /// <summary>
    /// Удаляет таблицу по идентификатору.
    /// </summary>
    /// <param name="tableId">Идентификатор таблицы.</param>
    /// <param name="cancellationToken"><see cref="CancellationToken"/>.</param>
    public async Task DeleteAsync(Guid tableId, CancellationToken cancellationToken = default)
    {
        var url = _BaseUrl.Clone().AddPathSegment("delete");

        var response = await _HttpClient.PostAsJsonAsync(url, new IdentifiableEntityRequestDto { Id = tableId }, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }
    }
}
