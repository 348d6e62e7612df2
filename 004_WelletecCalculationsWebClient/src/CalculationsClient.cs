/*
 * Sends calculation directory operations to a web API under api/directory/calculations. Each
 * operation is an HTTP POST with a JSON body to its own endpoint, sent through the shared
 * HttpClient. Every method builds its address from _BaseUrl plus one path segment, and turns a
 * non-success status into the exception made by ToWebApiClientExceptionAsync. The only exception
 * to this is GetSingleAsync, which maps 404 Not Found to null. Results are read back as JSON, and
 * CreateAsync writes the identifier returned by the server into the object that was passed in. The
 * class keeps no state between calls other than its two readonly fields.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Calculations.Web.DataModels;
using Welletec.Common.Web;
using Welletec.Common.Web.Extensions;

namespace Welletec.Calculations.Web.Client;

/// <summary>
/// Клиент для работы со справочниками - расчетами.
/// </summary>
public class CalculationsClient
{
    /// <summary>
    /// Relative root path for every endpoint of this client. Each method appends its own segment to
    /// a Clone of it, so GetSingleAsync posts to api/directory/calculations/get-single.
    /// </summary>
    private readonly UrlBuilder _BaseUrl;
    /// <summary>
    /// Supplied by the caller and used by all requests; nothing in this class creates or disposes
    /// it.
    /// </summary>
    private readonly HttpClient _HttpClient;

    /// <summary>
    /// The path has no host, so where requests actually go depends on the HttpClient passed in.
    /// </summary>
    internal CalculationsClient(HttpClient httpClient)
    {
        _BaseUrl = UrlBuilder.Parse("api/directory/calculations");
        _HttpClient = httpClient;
    }

    #region операции с расчетом

    /// <summary>
    /// Возвращает единичный расчет.
    /// </summary>
    /// <param name="request">Параметры запроса данных расчета.</param>
    /// <param name="cancellationToken">Маркер отмены операции.</param>
    /// <returns>Полученный расчет, если он найден, либо <see langword="null"/>, если его нет.</returns>
    public async Task<CalculationDto?> GetSingleAsync(
        CalculationRequestDto request,
        CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("get-single");
        var response = await _HttpClient.PostAsJsonAsync(uri, request, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            // A 404 is treated as an ordinary not-found answer and yields null. Any other failure
            // status, such as 400 or 500, throws.
            return response.StatusCode == HttpStatusCode.NotFound
                ? null
                : throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }

        // On success, a body of JSON null also deserializes to null, so callers get null both for
        // a 404 and for an empty answer.
        return await response.Content.ReadFromJsonAsync<CalculationDto>(cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Возвращает множество расчетов, удовлетворяющих заданным параметрам.
    /// </summary>
    /// <param name="request">Параметры запроса данных расчетов.</param>
    /// <param name="cancellationToken">Маркер отмены операции.</param>
    /// <returns>Полученный список, содержащий 0 или более расчетов.</returns>
    public async Task<List<CalculationDto>> GetMultipleAsync(
        CalculationsRequestDto request,
        CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("get-multiple");
        var response = await _HttpClient.PostAsJsonAsync(uri, request, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }

        // A body of JSON null becomes an empty list, so this method returns either a list or an
        // exception, never null.
        return await response.Content.ReadFromJsonAsync<List<CalculationDto>>(cancellationToken: cancellationToken)
               ?? new List<CalculationDto>();
    }

    /// <summary>
    /// Создает расчет.
    /// </summary>
    /// <param name="calculation">Расчет для создания.</param>
    /// <param name="cancellationToken">Маркер отмены операции.</param>
    public async Task CreateAsync(CalculationDto calculation, CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("create");
        var response = await _HttpClient.PostAsJsonAsync(uri, calculation, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }

        // The body is read as raw text first so that JSON parsing errors are caught and reported
        // separately from the Guid check below.
        var responseBody = await response.Content.ReadAsStringAsync(cancellationToken);
        string? identifier;
        try
        {
            // The server is expected to answer with a quoted JSON string such as
            // "3f2504e0-4f89-11d3-9a0c-0305e82c3301". Deserializing strips the quotes. Unquoted
            // text is not valid JSON and lands in the catch block.
            identifier = JsonSerializer.Deserialize<string>(responseBody);
        }
        catch (Exception ex)
        {
            // Only the message of the caught exception is appended to the new one. The status was
            // already a success, so the calculation may exist on the server even though this
            // method fails.
            throw new InvalidOperationException("Не удалось преобразовать ответ в строку. " + ex.Message);
        }

        // A JSON null or any text that is not a Guid fails here. On success the new identifier is
        // written into the caller's object, which is the only way CreateAsync reports it.
        if (Guid.TryParse(identifier, out var newId))
        {
            calculation.Id = newId;
        }
        else
        {
            throw new InvalidOperationException("Не удалось преобразовать ответ в Guid.");
        }
    }

    /// <summary>
    /// Обновляет данные расчета.
    /// </summary>
    /// <param name="calculation">Обновляемый расчет.</param>
    /// <param name="cancellationToken">Маркер отмены операции.</param>
    public async Task UpdateAsync(CalculationDto calculation, CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("update");
        var response = await _HttpClient.PostAsJsonAsync(uri, calculation, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }
    }

    /// <summary>
    /// Удаляет заданный расчет.
    /// </summary>
    /// <param name="calculationId">Идентификатор расчета.</param>
    /// <param name="cancellationToken">Маркер отмены операции.</param>
    public async Task DeleteAsync(Guid calculationId, CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("delete");
        // The identifier travels wrapped in a request object in the JSON body, not in the URL
        // path.
        var request = new IdentifiableEntityRequestDto
        {
            Id = calculationId
        };
        var response = await _HttpClient.PostAsJsonAsync(uri, request, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }
    }

    /// <summary>
    /// Posts the calculation identifier and the new parent identifier to the copy endpoint, then
    /// returns the calculation deserialized from the response body.
    /// </summary>
    public async Task<CalculationDto> CopyAsync(Guid calculationId, Guid newParentCalculationId, CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("copy");
        var request = new CopyOrMoveCalculationRequestDto
        {
            CalculationId = calculationId,
            NewParentCalculationId = newParentCalculationId
        };
        var response = await _HttpClient.PostAsJsonAsync(uri, request, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }

        return await response.Content.ReadFromJsonAsync<CalculationDto>(cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Uses the same request shape and error handling as CopyAsync, but posts to the move endpoint.
    /// </summary>
    public async Task<CalculationDto> MoveAsync(Guid calculationId, Guid newParentCalculationId, CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("move");
        var request = new CopyOrMoveCalculationRequestDto
        {
            CalculationId = calculationId,
            NewParentCalculationId = newParentCalculationId
        };
        var response = await _HttpClient.PostAsJsonAsync(uri, request, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }

        return await response.Content.ReadFromJsonAsync<CalculationDto>(cancellationToken: cancellationToken);
    }

    #endregion
}
