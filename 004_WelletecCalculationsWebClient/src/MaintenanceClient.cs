using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Calculations.Web.DataModels;
using Welletec.Common.Web;
using Welletec.Common.Web.Extensions;

namespace Welletec.Calculations.Web;

/// <summary>
/// Клиент для работы с операциями обслуживания справочника.
/// </summary>
public class MaintenanceClient
{
    private readonly UrlBuilder _BaseUrl;
    private readonly HttpClient _HttpClient;

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="httpClient">Используемый <see cref="HttpClient"/>.</param>
    public MaintenanceClient(HttpClient httpClient)
    {
        _BaseUrl = UrlBuilder.Parse("api/directory/maintenance/operations");
        _HttpClient = httpClient;
    }

    /// <summary>
    /// Возвращает все операции.
    /// </summary>
    /// <param name="cancellationToken">Маркер отмены операции.</param>
    /// <returns>Список операций.</returns>
    public async Task<List<OperationDto>> GetAllOperationsAsync(CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("get-all");
        var response = await _HttpClient.PostAsync(uri, content: null, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }

        return await response.Content.ReadFromJsonAsync<List<OperationDto>>(cancellationToken: cancellationToken)
               ?? new List<OperationDto>();
    }

    /// <summary>
    /// Возвращает операцию по ее Id.
    /// </summary>
    /// <param name="operationId">Id операции.</param>
    /// <param name="cancellationToken">Маркер отмены операции.</param>
    /// <returns>Операция, если она найдена, либо <see langword="null"/>, если ее нет.</returns>
    public async Task<OperationDto?> GetOperationByIdAsync(Guid operationId, CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("get-single");
        var request = new IdentifiableEntityRequestDto
        {
            Id = operationId
        };
        var response = await _HttpClient.PostAsJsonAsync(uri, request, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            return response.StatusCode == HttpStatusCode.NotFound
                ? null
                : throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }

        return await response.Content.ReadFromJsonAsync<OperationDto>(cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Запускает операцию.
    /// </summary>
    /// <param name="operationId">Id операции.</param>
    /// <param name="cancellationToken">Маркер отмены операции.</param>
    public async Task StartOperationAsync(Guid operationId, CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("start");
        var request = new IdentifiableEntityRequestDto
        {
            Id = operationId
        };
        var response = await _HttpClient.PostAsJsonAsync(uri, request, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }
    }
}
