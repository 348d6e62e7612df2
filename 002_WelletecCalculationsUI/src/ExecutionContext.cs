/*
 * Builds the application's execution context at startup through a fixed sequence of checks and
 * connections, and any failing step throws to abort startup. CreateAsync loads the local
 * configuration and refuses to run if the integration port is already answering. It then
 * authenticates through a dialog and requires an administrator role. Next it starts the local web
 * server, loads the units-of-measure directory into static state, and confirms the calculations
 * server is neither initializing nor under maintenance. The returned object only carries the
 * clients and settings created along the way, and the private constructor with required init
 * properties leaves CreateAsync as the way to obtain one.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

using Welletec.Avalonia.Extensions;
using Welletec.Calculations.Web.Client;
using Welletec.Common.Web.DataModels;
using Welletec.Common.Web.Integration;
using Welletec.Common.Web.Integration.AUI;
using Welletec.Measurements;

using Microsoft.Extensions.DependencyInjection;

namespace Welletec.Calculations.UI
{
    /// <summary>
    /// Представляет контекст выполнения ПО.
    /// </summary>
    internal class ExecutionContext
    {
        /// <summary>
        /// Внутренний список идентификаторов ролей администраторов.
        /// </summary>
        private static readonly List<Guid> _AdministratorsRolesIds;

        /// <summary>
        /// Закрытый. Статический конструктор.
        /// </summary>
        static ExecutionContext()
        {
            // Either identifier grants access: CreateAsync admits a user whose session holds at
            // least one role with an Id from this list.
            _AdministratorsRolesIds = [ new Guid("8606E7B8-47E4-4CB6-AA29-F757E03492E8"), new Guid("01AE56B8-0CB3-434F-B090-D0C054F3FE71") ];
        }

        /// <summary>
        /// Закрытый. Конструктор.
        /// </summary>
        private ExecutionContext()
        {

        }

        /// <summary>
        /// Опции конфигурации.
        /// </summary>
        public required GlobalConfigurationApiClient GlobalConfiguration { get; init; }

        /// <summary>
        /// Опции конфигурации.
        /// </summary>
        public required Configuration Configuration { get; init; }

        /// <summary>
        /// Менеджер аутентификация.
        /// </summary>
        public required AuthenticationManager AuthenticationManager { get; init; }

        /// <summary>
        /// "Локальный хозяин".
        /// </summary>
        public required LocalHost LocalHost { get; init; }

        /// <summary>
        /// Клиент веб-сервиса справочника.
        /// </summary>
        public required DirectoryClient Directory { get; init; }

        /// <summary>
        /// Провайдер сервисов.
        /// </summary>
        public required IServiceProvider Services { get; init; }

        /// <summary>
        /// Создаёт новый контекст выполнения.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Контекст выполнения ПО.</returns>
        public static async Task<ExecutionContext> CreateAsync(CancellationToken cancellationToken)
        {
            var config = Configuration.Load();
            // Cancellation is polled between steps because Configuration.Load and several
            // constructors below take no token.
            cancellationToken.ThrowIfCancellationRequested();

            // A listener already answering on the integration port is taken as another running
            // copy of the program, so startup stops before any login dialog is shown.
            if(IsPortAvailable(config.Integration.LocalHostPort) == false)
            {
                throw new SecondAppInstanceException();
            }

            // This client targets the common server address from the configuration and is handed
            // to the authentication manager; the API clients below instead use the address derived
            // from the authenticated session.
            var commonServerHttpClient = new HttpClient() { BaseAddress = new Uri(config.CommonServerAddress)  };
            var authenticationManager = new AuthenticationManager(commonServerHttpClient, null);
            // A false result from the dialog means the user closed it without logging in.
            if(await new AuthenticationDialog(authenticationManager).ShowDialog<bool>(Application.Current.GetMainWindow()) == false)
            {
                throw new AuthenticationCancelledException();
            }
            // A missing session is treated the same as lacking the role; e.g. a user with roles A
            // and X passes if A is in the administrator list, while no matching Id or no session
            // raises AccessDeniedException.
            if (authenticationManager.UserSession == null ||
                authenticationManager.UserSession.Roles.Any(item => _AdministratorsRolesIds.Contains(item.Id)) == false)
            {
                throw new AccessDeniedException("Пользователь не является администратором.");
            }

            // serverUri is both the base address of the API clients below and the only origin
            // LocalHost allows cross-origin access.
            var serverUri = Globals.GetServerUri(authenticationManager);
            var localHost = new LocalHost();
            // Start blocks until the listener is bound, so a port taken between the check above
            // and this call fails here.
            localHost.Start(config.Integration.LocalHostPort, serverUri);
            // Measurement units are loaded before the server description is fetched; any failure
            // there aborts startup with InvalidOperationException.
            await InitializeMeasurementsAsync(authenticationManager, cancellationToken);

            var directoryHttpClient = new AuthenticatedHttpClient(authenticationManager) { BaseAddress = serverUri };
            // The description request runs through the same authenticated client that
            // DirectoryClient reuses below.
            var descriptionResponse = await directoryHttpClient.GetAsync("api/description", cancellationToken);
            if(descriptionResponse == null || descriptionResponse.IsSuccessStatusCode == false)
            {
                throw new InvalidOperationException("Не удалось получить описание сервера.");
            }
            var serverDescription = await descriptionResponse.Content.ReadFromJsonAsync<CommonServerDescriptionDto>();
            // A null body and the two states that reject clients each end startup with their own
            // message; any other state is accepted.
            if(serverDescription == null)
            {
                throw new InvalidOperationException("Не удалось получить описание сервера.");
            }
            else if(serverDescription.State == CommonServerStateDto.Initialization)
            {
                throw new InvalidOperationException("Сервер находится в режиме инициализации.");
            }
            else if(serverDescription.State == CommonServerStateDto.Maintenance)
            {
                throw new InvalidOperationException("Сервер находится в режиме обслуживания.");
            }
            var directoryClient = new DirectoryClient(directoryHttpClient);
            cancellationToken.ThrowIfCancellationRequested();

            // The global configuration client gets its own authenticated HttpClient with the same
            // base address instead of sharing the directory one.
            var globalConfiguration = new GlobalConfigurationApiClient(new AuthenticatedHttpClient(authenticationManager) { BaseAddress = serverUri });
            cancellationToken.ThrowIfCancellationRequested();

            var services = new ServiceCollection();
            return new ExecutionContext()
            {
                GlobalConfiguration = globalConfiguration,
                Configuration = config,
                AuthenticationManager = authenticationManager,
                LocalHost = localHost,
                Directory = directoryClient,
                Services = services.BuildServiceProvider()
            };
        }

        /// <summary>
        /// Инициализирует объект для работы с единицами измерения.
        /// </summary>
        /// <param name="authManager">Объект аутентификации пользователя.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <exception cref="InvalidOperationException">Не удалось получить данные справочника единиц измерения.</exception>
        private static async Task InitializeMeasurementsAsync(AuthenticationManager authManager, CancellationToken cancellationToken)
        {
            // Takes the first product in the session's kit whose Id equals Globals.PolynomId; a
            // null session, a null kit or no match all end in the same exception.
            var polynomProduct = authManager.UserSession?.ProductsKit?.Products.FirstOrDefault(item => item.Id == Globals.PolynomId);
            if (polynomProduct == null)
            {
                throw new InvalidOperationException("Описание ПОЛИНОМ:MDM не найдено в комплекте продуктов.");
            }

            // The checks below each name the missing piece in their message and guarantee the
            // address and storage settings read afterwards are non-empty.
            if (polynomProduct.WebServer == null)
            {
                throw new InvalidOperationException("Описание сервера ПОЛИНОМ:MDM не найдено в комплекте продуктов.");
            }

            if (string.IsNullOrEmpty(polynomProduct.WebServer.RemoteAddress) == true)
            {
                throw new InvalidOperationException("Адрес сервера ПОЛИНОМ:MDM не задан в описании продукта.");
            }

            if (polynomProduct.Database == null)
            {
                throw new InvalidOperationException("Описание базы данных ПОЛИНОМ:MDM не найдено в комплекте продуктов.");
            }

            if (string.IsNullOrEmpty(polynomProduct.Database.Configuration) == true)
            {
                throw new InvalidOperationException("Параметры базы данных ПОЛИНОМ:MDM не заданы в описании продукта.");
            }

            var polynomClient = new HttpClient() { BaseAddress = new Uri(polynomProduct.WebServer.RemoteAddress) };
            // The request body names the storage from the product's database configuration, e.g. a
            // Configuration of "main" yields {"storageName":"main"}.
            var dto = new JsonObject { { "storageName", polynomProduct.Database.Configuration } };
            var response = await polynomClient.PostAsync("api/v1/measure/get-all", new StringContent(dto.ToString(), Encoding.UTF8, "application/json"), cancellationToken);
            if (response == null || response.IsSuccessStatusCode == false)
            {
                throw new InvalidOperationException("Не удалось получить данные справочника единиц измерения.");
            }

            // An empty body counts as failure just like an error status.
            var json = await response.Content.ReadAsStringAsync(cancellationToken);
            if (string.IsNullOrEmpty(json) == true)
            {
                throw new InvalidOperationException("Не удалось получить данные справочника единиц измерения.");
            }

            // The raw JSON goes to the static UnitsDirectory; nothing from it is kept in this
            // context.
            UnitsDirectory.Initialize(json);
        }

        /// <summary>
        /// Проверяет, свободен ли указанный порт на локальной машине.
        /// </summary>
        /// <param name="port">Порт.</param>
        /// <returns>"True", если свободен, в противном случае "False".</returns>
        internal static bool IsPortAvailable(int port)
        {
            try
            {
                // A successful connect means something is listening, so the port counts as busy; a
                // refused connection surfaces as SocketException and counts as free, while other
                // exception types are not caught and reach the caller.
                using (var client = new TcpClient())
                {
                    client.Connect("localhost", port);
                    return false;
                }
            }
            catch (SocketException)
            {
                return true;
            }
        }
    }
}
