// Stand-in for the maker's sign-in client of the common server, which no registry serves: only the members this project calls.
// It speaks the protocol of the stand-in in stubs/CommonServer (POST api/authentication/sign-in).
using System.Net;
using System.Net.Http.Json;
using Microsoft.Extensions.Logging;
using Welletec.Common.Web.Extensions;

namespace Welletec.Common.Web.Integration;

/// <summary>
/// Менеджер аутентификации пользователя на общем сервере.
/// </summary>
public class AuthenticationManager
{
    private readonly HttpClient _CommonServerClient;
    private readonly ILogger? _Logger;

    /// <param name="commonServerClient">Клиент общего сервера с заданным базовым адресом.</param>
    /// <param name="logger">Журнал (необязателен).</param>
    public AuthenticationManager(HttpClient commonServerClient, ILogger? logger)
    {
        _CommonServerClient = commonServerClient;
        _Logger = logger;
    }

    /// <summary>
    /// Адрес общего сервера.
    /// </summary>
    public Uri CommonServerAddress => _CommonServerClient.BaseAddress!;

    /// <summary>
    /// Сеанс вошедшего пользователя или null до входа.
    /// </summary>
    public UserSession? UserSession { get; private set; }

    /// <summary>
    /// Маркер доступа вошедшего пользователя или null до входа.
    /// </summary>
    public string? AccessToken { get; private set; }

    /// <summary>
    /// Выполняет вход пользователя.
    /// </summary>
    /// <returns>"True" при успешном входе, "False", если логин или пароль неверны.</returns>
    /// <exception cref="Client.WebApiClientException">Общий сервер ответил другой ошибкой.</exception>
    public async Task<bool> SignInAsync(string login, string password, CancellationToken cancellationToken = default)
    {
        var response = await _CommonServerClient.PostAsJsonAsync("api/authentication/sign-in", new { login, password }, cancellationToken);
        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            _Logger?.LogWarning("Вход пользователя {Login} отклонён.", login);
            return false;
        }

        if (!response.IsSuccessStatusCode)
        {
            throw await response.ToWebApiClientExceptionAsync(cancellationToken: cancellationToken);
        }

        var result = await response.Content.ReadFromJsonAsync<SignInResult>(cancellationToken)
                     ?? throw new InvalidOperationException("Общий сервер вернул пустой ответ на вход.");
        AccessToken = result.AccessToken;
        UserSession = new UserSession
        {
            UserId = result.User.Id,
            Login = result.User.Login,
            Name = result.User.Name,
            Roles = result.User.Roles,
            ProductsKit = result.ProductsKit
        };
        _Logger?.LogInformation("Пользователь {Login} вошёл.", login);
        return true;
    }

    private sealed record SignInResult(string AccessToken, SignInUser User, ProductsKit? ProductsKit);

    private sealed record SignInUser(Guid Id, string Login, string Name, List<UserRole> Roles);
}
