/*
 * Reads and writes the global configuration through two POST endpoints under
 * api/configurations/global, using the HttpClient given to the constructor. Both methods throw the
 * exception made by ToWebApiClientExceptionAsync on any non-success status.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Calculations.Web.DataModels;
using Welletec.Common.Web;
using Welletec.Common.Web.Extensions;

namespace Welletec.Calculations.Web.Client;

/// <summary>
/// Клиент для работы с API глобальной конфигурации.
/// </summary>
public class GlobalConfigurationApiClient
{
    private readonly UrlBuilder _BaseUrl;
    private readonly HttpClient _HttpClient;

    public GlobalConfigurationApiClient(HttpClient httpClient)
    {
        _BaseUrl = UrlBuilder.Parse("api/configurations/global");
        _HttpClient = httpClient;
    }

    /// <summary>
    /// Возвращает глобальную конфигурацию.
    /// </summary>
    /// <param name="cancellationToken">Маркер отмены операции.</param>
    public async Task<GlobalConfigDto> GetAsync(CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("get");
        // The get endpoint takes no request body, so the content is passed as null.
        var response = await _HttpClient.PostAsync(uri, content: null, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }

        // A body of JSON null yields a new default GlobalConfigDto rather than null, so callers
        // receive an object whenever no exception is thrown.
        return await response.Content.ReadFromJsonAsync<GlobalConfigDto>(cancellationToken: cancellationToken)
               ?? new GlobalConfigDto();
    }

    /// <summary>
    /// Обновляет глобальную конфигурацию.
    /// </summary>
    /// <param name="config">Обновляемая глобальная конфигурация.</param>
    /// <param name="cancellationToken">Маркер отмены операции.</param>
    public async Task UpdateAsync(GlobalConfigDto config, CancellationToken cancellationToken = default)
    {
        var uri = _BaseUrl.Clone().AddPathSegment("update");
        // The whole configuration object is sent. Apart from the status check, nothing is read
        // from the response.
        var response = await _HttpClient.PostAsJsonAsync(uri, config, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }
    }
}
