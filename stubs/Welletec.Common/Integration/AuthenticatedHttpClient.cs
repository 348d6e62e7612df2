// Stand-in for the maker's HTTP client that carries the signed-in user's token, which no registry serves.
using System.Net.Http.Headers;

namespace Welletec.Common.Web.Integration;

/// <summary>
/// HTTP-клиент, добавляющий в каждый запрос маркер доступа вошедшего пользователя (Bearer).
/// </summary>
public class AuthenticatedHttpClient(AuthenticationManager authenticationManager)
    : HttpClient(new BearerTokenHandler(authenticationManager))
{
    private sealed class BearerTokenHandler(AuthenticationManager authenticationManager) : DelegatingHandler(new HttpClientHandler())
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The token is read on each request, so a client made before sign-in sends the current one.
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authenticationManager.AccessToken);
            return base.SendAsync(request, cancellationToken);
        }
    }
}
