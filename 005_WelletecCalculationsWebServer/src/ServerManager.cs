using Welletec.Calculations.Web.Server.Configuration;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using System.Text;

namespace Welletec.Calculations.Web.Server;

/// <summary>
/// Hosted service that checks the server settings and owns the start and stop of the initialization
/// services. It keeps the server state: Initializing, Normal or Maintenance.
/// </summary>
class ServerManager : IHostedService
{
    /// <summary>
    /// Логгер класса ServerManager.
    /// </summary>
    private readonly ILogger<ServerManager> _Logger;
    /// <summary>
    /// Объект конфигурации.
    /// </summary>
    private readonly IConfiguration _Configuration;
    /// <summary>
    /// Объект для валидации конфигурации сервера
    /// </summary>
    private readonly ConfigurationValidator _ConfigurationValidator;
    /// <summary>
    /// Провайдер сервисов DI.
    /// </summary>
    private readonly IServiceProvider _ServiceProvider;
    /// <summary>
    /// Сервисы, через которых идет инициализация сервера.
    /// </summary>
    private readonly List<IHostedService> _HostedServices = new List<IHostedService>();

    /// <summary>
    /// Состояние сервера.
    /// </summary>
    private ServerState _ServerState = ServerState.Initializing;

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="configuration">Настройки.</param>
    /// <param name="configurationValidator">Объект для валидации конфигурации.</param>
    /// <param name="serviceProvider">Провайдер сервисов DI.</param>
    /// <param name="logger">Объект для логирования.</param>
    public ServerManager(IConfiguration configuration, ConfigurationValidator configurationValidator,
        IServiceProvider serviceProvider, ILogger<ServerManager> logger)
    {
        _Configuration = configuration;
        _ConfigurationValidator = configurationValidator;
        _ServiceProvider = serviceProvider;
        _Logger = logger;
    }

    /// <summary>
    /// Состояние сервера.
    /// </summary>
    public ServerState ServerState => _ServerState;

    /// <summary>
    /// Переключает сервер в режим обслуживания.
    /// </summary>
    /// <returns>Задача.</returns>
    /// <exception cref="InvalidOperationException">Действие можно выполнить только, если сервер находится в обычном
    /// режиме.</exception>
    public async Task SwitchServerToMaintenanceModeAsync()
    {
        if (_ServerState != ServerState.Normal)
            throw new InvalidOperationException(Resources.OnlyServerThatIsInNormalModeCanBePutIntoMaintenanceMode);

        // The state is switched before the services are stopped, so callers see Maintenance while
        // the stop is still running.
        _ServerState = ServerState.Maintenance;
        // All services are stopped in parallel and never cancelled, so this waits for every stop
        // to finish.
        await Task.WhenAll(_HostedServices.Select(x => x.StopAsync(CancellationToken.None)));
        _Logger.LogInformation("Сервер переведён в режим обслуживания.");
    }

    /// <summary>
    /// Переключает сервер в обычный режим.
    /// </summary>
    /// <returns>Задача.</returns>
    /// <exception cref="InvalidOperationException">Действие можно выполнить только, если сервер находится в режиме
    /// обслуживания.</exception>
    public async Task SwitchServerToNormalModeAsync()
    {
        if (_ServerState != ServerState.Maintenance)
            throw new InvalidOperationException(Resources.OnlyServerThatIsInMaintenanceModeCanBePutIntoNormalMode);

        // This runs the full check again. If the settings are still faulty, the server goes back
        // to Maintenance and not to Normal.
        await InitializeServerAsync();
    }

    #region IHostedService

    /// <summary>
    /// Запускает инициализацию сервера.
    /// </summary>
    /// <param name="cancellationToken">Параметр, получающий сообщение об отмене инициализации сервера.</param>
    /// <returns>Задача.</returns>
    Task IHostedService.StartAsync(CancellationToken cancellationToken) => InitializeServerAsync(cancellationToken);

    /// <summary>
    /// Приостанавливает работу сервера.
    /// </summary>
    /// <param name="cancellationToken">Параметр, получающий сообщение о том, что останов сервера не должен быть
    /// организован.</param>
    /// <returns>Задача.</returns>
    Task IHostedService.StopAsync(CancellationToken cancellationToken) =>
        Task.WhenAll(_HostedServices.Select(x => x.StopAsync(cancellationToken)));

    #endregion IHostedService

    /// <summary>
    /// Проверяет настройки сервера и запускает в фоне сервисы, через которые идет инициализация сервера.
    /// </summary>
    /// <param name="cancellationToken">Параметр, получающий сообщение об отмене инициализации сервера.</param>
    /// <returns>Задача.</returns>
    private Task InitializeServerAsync(CancellationToken cancellationToken = default)
    {
        _Logger.LogInformation("Запущен процесс инициализации сервера.");

        // Set before validation so a restart from Maintenance reports Initializing until the
        // services have started.
        _ServerState = ServerState.Initializing;

        // Если в настройках сервера есть ошибки, то переходим в режим обслуживания.
        var validationResult = ValidateServerConfig();
        // Validation errors are always logged, but only the key groups checked below force
        // Maintenance mode.
        if (!validationResult.IsValid)
        {
            var sb = new StringBuilder();

            sb.AppendLine("Обнаружены ошибки в настройках сервера:");
            foreach (var propertyErrors in validationResult)
            {
                sb.AppendLine($"  {propertyErrors.Key}:");
                sb.AppendLine(string.Join(Environment.NewLine,
                    propertyErrors.Value.Errors.Select(x => "    " + x.ErrorMessage)));
            }

            _Logger.LogError(sb.ToString());

            var commonServerResults = validationResult.Keys.Where(item => item.StartsWith("commonServer")).Select(item => validationResult[item]).ToList();
            var repositoryResults = validationResult.Keys.Where(item => item.StartsWith("repository")).Select(item => validationResult[item]).ToList();
            if (commonServerResults.Count > 0 || repositoryResults.Count > 0)
            {
                _ServerState = ServerState.Maintenance;
                return Task.CompletedTask;
            }
        }

        // Services are resolved only once and reused across mode switches. Their order here is
        // their start order.
        if (_HostedServices.Count == 0)
        {
            _HostedServices.Add(_ServiceProvider.GetRequiredService<Features.Configuration.ProductsKitsManager>());
            _HostedServices.Add(_ServiceProvider.GetRequiredService<Features.ReferenceData.UnitsDirectoryManager>());
        }

        // Started in the background so the host's StartAsync returns at once. Errors thrown here
        // are not seen by the caller.
        _ = Task.Run(async () =>
        {
            foreach (var service in _HostedServices)
                await service.StartAsync(cancellationToken);

            // Normal is set only after every service has started. Until then the state stays
            // Initializing.
            _ServerState = ServerState.Normal;
            _Logger.LogInformation("Процесс инициализации сервера завершился успешно.");
        });

        return Task.CompletedTask;
    }

    /// <summary>
    /// Проверяет корректность настроек сервера.
    /// </summary>
    /// <returns>Результат проверки.</returns>
    private ModelStateDictionary ValidateServerConfig()
    {
        // With no bindable settings, an empty config is validated, so missing values show up as
        // validation errors instead of a null.
        var serverConfig = _Configuration.Get<ServerConfig>() ?? new ServerConfig();

        return _ConfigurationValidator.Validate(serverConfig);
    }
}
