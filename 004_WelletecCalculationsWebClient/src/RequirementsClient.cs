/*
 * Sends requirement directory operations to a web API under api/directory/requirements, using the
 * HttpClient given to the constructor. Each method posts JSON to one endpoint named by a path
 * segment. GetByIdAsync returns null for 404, and every other failure status throws the exception
 * built by ToWebApiClientExceptionAsync. CreateAsync parses the identifier in the response body
 * and writes it into the requirement that was passed in.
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
/// Клиент для работы со справочниками - требованиями.
/// </summary>
public class RequirementsClient
{
    /// <summary>
    /// Base path for all requirement endpoints; for example, DeleteAsync posts to
    /// api/directory/requirements/delete.
    /// </summary>
    private readonly UrlBuilder _BaseUrl;
    private readonly HttpClient _HttpClient;

    /// <summary>
    /// Unlike the calculations and parameters clients, this constructor is public, so the client
    /// can also be created outside DirectoryClient.
    /// </summary>
    public RequirementsClient(HttpClient httpClient)
    {
        _BaseUrl = UrlBuilder.Parse("api/directory/requirements");
        _HttpClient = httpClient;
    }

    #region операции с требованиями

    /// <summary>
    /// Возвращает единичное требование по его Id.
    /// </summary>
    /// <param name="requirementId">Id запрашиваемого требования.</param>
    /// <param name="cancellationToken">Маркер отмены операции.</param>
    /// <returns>Полученное требование, если он найден, либо <see langword="null"/>, если его нет.</returns>
    public async Task<RequirementDto?> GetByIdAsync(
        Guid requirementId,
        CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("get-by-id");
        // The requirement Guid is sent inside the JSON body rather than in the URL.
        var request = new IdentifiableEntityRequestDto
        {
            Id = requirementId
        };

        var response = await _HttpClient.PostAsJsonAsync(uri, request, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            // A 404 gives null; any other failure status throws.
            return response.StatusCode == HttpStatusCode.NotFound
                ? null
                : throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }

        // A successful response whose body is JSON null also returns null.
        return await response.Content.ReadFromJsonAsync<RequirementDto>(cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Возвращает множество требований, удовлетворяющих заданным параметрам.
    /// </summary>
    /// <param name="request">Параметры запроса данных требований.</param>
    /// <param name="cancellationToken">Маркер отмены операции.</param>
    /// <returns>Полученный список, содержащий 0 или более требований.</returns>
    public async Task<List<RequirementDto>> FindAsync(
        FindRequirementsRequestDto request,
        CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("find");
        var response = await _HttpClient.PostAsJsonAsync(uri, request, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }

        // A body of JSON null becomes an empty list instead of null.
        return await response.Content.ReadFromJsonAsync<List<RequirementDto>>(cancellationToken: cancellationToken)
               ?? new List<RequirementDto>();
    }

    /// <summary>
    /// Создает требование.
    /// </summary>
    /// <param name="requirement">Требование для создания.</param>
    /// <param name="cancellationToken">Маркер отмены операции.</param>
    public async Task CreateAsync(RequirementDto requirement, CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("create");
        var response = await _HttpClient.PostAsJsonAsync(uri, requirement, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }

        // The create response is read as raw text before parsing, so each of the two parse steps
        // can fail with its own message.
        var responseBody = await response.Content.ReadAsStringAsync(cancellationToken);
        string? identifier;
        try
        {
            // The answer must be a JSON string holding a Guid. Invalid JSON is rethrown as
            // InvalidOperationException with the original message appended.
            identifier = JsonSerializer.Deserialize<string>(responseBody);
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException("Не удалось преобразовать ответ в строку. " + ex.Message);
        }

        // Only a parsable Guid updates requirement.Id. Otherwise the method throws, even though
        // the server reported success.
        if (Guid.TryParse(identifier, out var newId))
        {
            requirement.Id = newId;
        }
        else
        {
            throw new InvalidOperationException("Не удалось преобразовать ответ в Guid.");
        }
    }

    /// <summary>
    /// Обновляет данные требования.
    /// </summary>
    /// <param name="requirement">Обновляемое требование.</param>
    /// <param name="cancellationToken">Маркер отмены операции.</param>
    public async Task UpdateAsync(RequirementDto requirement, CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("update");
        // The whole requirement is posted, and the response body is not read.
        var response = await _HttpClient.PostAsJsonAsync(uri, requirement, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }
    }

    /// <summary>
    /// Удаляет заданное требование.
    /// </summary>
    /// <param name="requirementId">Идентификатор требования.</param>
    /// <param name="cancellationToken">Маркер отмены операции.</param>
    public async Task DeleteAsync(Guid requirementId, CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("delete");
        // The identifier is sent inside a request object in the body, as in GetByIdAsync.
        var request = new IdentifiableEntityRequestDto
        {
            Id = requirementId
        };
        var response = await _HttpClient.PostAsJsonAsync(uri, request, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }
    }

    #endregion
}
