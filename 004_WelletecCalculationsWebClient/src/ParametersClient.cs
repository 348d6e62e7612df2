/*
 * Sends parameter directory operations to a web API under api/directory/parameters, each as a POST
 * with a JSON body through the shared HttpClient. Lookups and deletes wrap the Guid in an
 * IdentifiableEntityRequestDto. GetByIdAsync maps 404 to null, and the other methods throw the
 * exception built by ToWebApiClientExceptionAsync on any non-success status. CreateAsync stores
 * the identifier returned by the server in the passed parameter. SwapAsync returns the integer
 * list reported by the server, and skips the request entirely when both identifiers are equal.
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
/// Клиент для работы со справочниками - параметрами.
/// </summary>
public class ParametersClient
{
    /// <summary>
    /// Root path for every parameter endpoint; for example, FindAsync posts to
    /// api/directory/parameters/find.
    /// </summary>
    private readonly UrlBuilder _BaseUrl;
    private readonly HttpClient _HttpClient;

    /// <summary>
    /// The constructor is internal, so instances are created inside this assembly, for example by
    /// DirectoryClient.
    /// </summary>
    internal ParametersClient(HttpClient httpClient)
    {
        _BaseUrl = UrlBuilder.Parse("api/directory/parameters");
        _HttpClient = httpClient;
    }

    #region операции с параметрами

    /// <summary>
    /// Возвращает единичный параметр по его Id.
    /// </summary>
    /// <param name="parameterId">Id запрашиваемого параметра.</param>
    /// <param name="cancellationToken">Маркер отмены операции.</param>
    /// <returns>Полученный параметр, если он найден, либо <see langword="null"/>, если его нет.</returns>
    public async Task<ParameterDto?> GetByIdAsync(
        Guid parameterId,
        CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("get-by-id");
        // The Guid is carried in the JSON body rather than in the URL.
        var request = new IdentifiableEntityRequestDto
        {
            Id = parameterId
        };

        var response = await _HttpClient.PostAsJsonAsync(uri, request, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            // A 404 becomes null; statuses such as 400 or 500 throw instead.
            return response.StatusCode == HttpStatusCode.NotFound
                ? null
                : throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }

        // A successful response whose body is JSON null also returns null.
        return await response.Content.ReadFromJsonAsync<ParameterDto>(cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Возвращает множество параметров, удовлетворяющих заданным параметрам.
    /// </summary>
    /// <param name="request">Параметры запроса данных параметров.</param>
    /// <param name="cancellationToken">Маркер отмены операции.</param>
    /// <returns>Полученный список, содержащий 0 или более параметров.</returns>
    public async Task<List<ParameterDto>> FindAsync(
        FindParametersRequestDto request,
        CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("find");
        var response = await _HttpClient.PostAsJsonAsync(uri, request, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }

        // A body of JSON null is replaced with an empty list, so callers never receive null here.
        return await response.Content.ReadFromJsonAsync<List<ParameterDto>>(cancellationToken: cancellationToken)
               ?? new List<ParameterDto>();
    }

    /// <summary>
    /// Создает параметр.
    /// </summary>
    /// <param name="parameter">Параметр для создания.</param>
    /// <param name="cancellationToken">Маркер отмены операции.</param>
    public async Task CreateAsync(ParameterDto parameter, CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("create");
        var response = await _HttpClient.PostAsJsonAsync(uri, parameter, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }

        // The body is read as text first so that JSON errors and Guid errors can be told apart by
        // their messages.
        var responseBody = await response.Content.ReadAsStringAsync(cancellationToken);
        string? identifier;
        try
        {
            // Expects a quoted JSON string. A bare Guid without quotes is not valid JSON and ends
            // in the catch below.
            identifier = JsonSerializer.Deserialize<string>(responseBody);
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException("Не удалось преобразовать ответ в строку. " + ex.Message);
        }

        // On success the new Id is assigned to the caller's parameter object. A JSON null or
        // non-Guid text throws, even though the server already answered with success.
        if (Guid.TryParse(identifier, out var newId))
        {
            parameter.Id = newId;
        }
        else
        {
            throw new InvalidOperationException("Не удалось преобразовать ответ в Guid.");
        }
    }

    /// <summary>
    /// Обновляет данные параметра.
    /// </summary>
    /// <param name="parameter">Обновляемый параметр.</param>
    /// <param name="cancellationToken">Маркер отмены операции.</param>
    public async Task UpdateAsync(ParameterDto parameter, CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("update");
        var response = await _HttpClient.PostAsJsonAsync(uri, parameter, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }
    }

    /// <summary>
    /// Удаляет заданный параметр.
    /// </summary>
    /// <param name="parameterId">Идентификатор параметра.</param>
    /// <param name="cancellationToken">Маркер отмены операции.</param>
    public async Task DeleteAsync(Guid parameterId, CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("delete");
        var request = new IdentifiableEntityRequestDto
        {
            Id = parameterId
        };
        var response = await _HttpClient.PostAsJsonAsync(uri, request, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }
    }

    /// <summary>
    /// Меняет местами параметры.
    /// </summary>
    /// <param name="sourceParameterId">Идентификатор перемещаемого параметра.</param>
    /// <param name="targetParameterId">Идентификатор параметра, рядом с которым перемещается параметр.</param>
    /// <param name="cancellationToken">Маркер отмены операции.</param>
    /// <returns>Список идентификаторов расчетов, параметры которых обновились.</returns>
    public async Task<List<int>> SwapAsync(
        Guid sourceParameterId,
        Guid targetParameterId,
        CancellationToken cancellationToken = default)
    {
        // Swapping a parameter with itself sends no request and returns an empty list; for
        // example, SwapAsync(a, a) returns an empty list at once.
        if (sourceParameterId == targetParameterId)
        {
            return new List<int>();
        }

        var uri = _BaseUrl.Clone().AddPathSegment("swap");
        // Both identifiers go in one request body, and the answer is read as a JSON array of
        // integers.
        var request = new SwapParametersRequestDto
        {
            SourceParameterId = sourceParameterId,
            TargetParameterId = targetParameterId
        };
        var response = await _HttpClient.PostAsJsonAsync(uri, request, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }

        // A body of JSON null becomes an empty list, the same result as the equal-identifier
        // shortcut above.
        return await response.Content.ReadFromJsonAsync<List<int>>(cancellationToken: cancellationToken)
               ?? new List<int>();
    }

    #endregion
}
