/*
 * Exchanges a user's bearer token for a server token. It POSTs the server id to the common server
 * with the user's token in the Authorization header, then reads AccessToken from the JSON reply.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace Welletec.Calculations.Web.Server;

/// <summary>
/// Обменивает токен пользователя на токен сервера у общего сервера (для запросов сервера к другим серверам).
/// </summary>
internal static class ServerAccessTokenFactory
{
	/// <summary>
	/// One static HttpClient serves every call, so connections are reused.
	/// </summary>
	private static readonly HttpClient _HttpClient = new();

	public static async Task<string> Create(string accessToken, string serverId, string commonServerAddress, CancellationToken cancellationToken)
	{
		using var request = new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(commonServerAddress), "api/authentication/get-server-token"))
		{
			// JsonContent uses web defaults, so the body is sent as {"serverId":"…"}.
			Content = JsonContent.Create(new { serverId }),
		};
		request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

		using var response = await _HttpClient.SendAsync(request, cancellationToken);
		// A non-success status throws HttpRequestException before the body is read.
		response.EnsureSuccessStatusCode();

		var result = await response.Content.ReadFromJsonAsync<ServerTokenDto>(cancellationToken);
		// An empty or null reply, or one without accessToken, ends in InvalidOperationException
		// instead of returning null.
		return result?.AccessToken ?? throw new InvalidOperationException("Общий сервер не выдал токен сервера.");
	}

	private sealed record ServerTokenDto(string AccessToken);
}
