// Stand-in for the maker's client of the common server's profiles tree, which no registry serves: only the members this project calls.
using System.Net;
using System.Net.Http.Json;
using Welletec.Common.Web.DataModels;
using Welletec.Common.Web.Extensions;

namespace Welletec.Common.Web.Client;

/// <summary>
/// Клиент дерева профилей общего сервера.
/// </summary>
public class ProfilesClient
{
    private readonly UrlBuilder _BaseUrl;
    private readonly HttpClient _HttpClient;

    public ProfilesClient(HttpClient httpClient)
    {
        _BaseUrl = UrlBuilder.Parse("api/profiles");
        _HttpClient = httpClient;
    }

    /// <summary>
    /// Возвращает узел по пути со всеми его потомками или null, если узла нет.
    /// </summary>
    public async Task<ProfileTreeNodeDto?> GetTreeAsync(ProfilesRequestDto request, CancellationToken cancellationToken = default)
    {
        var response = await PostAsync("get-tree", request, cancellationToken, HttpStatusCode.NotFound);
        return response.StatusCode == HttpStatusCode.NotFound
            ? null
            : await response.Content.ReadFromJsonAsync<ProfileTreeNodeDto>(cancellationToken);
    }

    /// <summary>
    /// Создаёт недостающие узлы по пути.
    /// </summary>
    public Task EnsureNodeAsync(ProfilesRequestDto request, CancellationToken cancellationToken = default)
        => PostAsync("ensure-node", request, cancellationToken);

    /// <summary>
    /// Проверяет, есть ли узел по пути.
    /// </summary>
    public async Task<bool> ExistsNodeAsync(ProfilesRequestDto request, CancellationToken cancellationToken = default)
    {
        var response = await PostAsync("exists-node", request, cancellationToken);
        return await response.Content.ReadFromJsonAsync<bool>(cancellationToken);
    }

    /// <summary>
    /// Удаляет узел по пути вместе с потомками.
    /// </summary>
    public Task DeleteNodeAsync(ProfilesRequestDto request, CancellationToken cancellationToken = default)
        => PostAsync("delete-node", request, cancellationToken);

    /// <summary>
    /// Записывает дочерние узлы в узел по пути, заменяя одноимённые.
    /// </summary>
    public Task UpdateTreeAsync(ProfilesTreeNodeRequestDto request, CancellationToken cancellationToken = default)
        => PostAsync("update-tree", request, cancellationToken);

    private async Task<HttpResponseMessage> PostAsync<T>(string action, T request, CancellationToken cancellationToken, HttpStatusCode? allowedStatus = null)
    {
        var response = await _HttpClient.PostAsJsonAsync(_BaseUrl.Clone().AddPathSegment(action), request, cancellationToken);
        if (!response.IsSuccessStatusCode && response.StatusCode != allowedStatus)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }

        return response;
    }
}
