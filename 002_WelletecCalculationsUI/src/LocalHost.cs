using System.Collections.Concurrent;
using System.Collections.Generic;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using Serilog;

namespace Welletec.Calculations.UI
{
    /// <summary>
    /// Представляет "localhost" веб-сервер.
    /// </summary>
    internal class LocalHost
    {
        /// <summary>
        /// Внутренний. Веб-приложение "localhost" сервера.
        /// </summary>
        private WebApplication _WebApp;

        /// <summary>
        /// Внутренний список обработчиков зарегистрированных запросов к "localhost" серверу.
        /// </summary>
        private readonly ConcurrentDictionary<string, Func<HttpContext, Task>> _Endpoints = new();

        /// <summary>
        /// Возвращает "True", если "localhost" север запущен, в противном случае "False".
        /// </summary>
        public bool IsActive => _WebApp != null;

        /// <summary>
        /// Запускает "localhost" сервер на указанном порту.
        /// </summary>
        /// <param name="port">Номер порта.</param>
        /// <param name="origin">Адрес сервера расчётов, со страницы интегратора которого идут запросы.</param>
        public void Start(int port, Uri origin)
        {
            var webAppBuilder = WebApplication.CreateBuilder(new WebApplicationOptions()
            {
                WebRootPath = Environment.CurrentDirectory,
                ContentRootPath = Environment.CurrentDirectory
            });

            // Clearing sources stops appsettings files and environment variables from altering the
            // host's configuration.
            webAppBuilder.Configuration.Sources.Clear();
            webAppBuilder.WebHost.ConfigureKestrel((kestrel) =>
            {
                // Binding to localhost keeps the endpoint off external network interfaces.
                kestrel.ListenLocalhost(port);
            });
            webAppBuilder.Services.AddCors();
            webAppBuilder.Logging.ClearProviders();
            webAppBuilder.Logging.AddSerilog();

            var webApp = webAppBuilder.Build();
            // Only the integrator page, served from the calculations server, may read these
            // endpoints from a browser; pages of other sites get no cross-origin access.
            webApp.UseCors(builder => builder.WithOrigins(origin.GetLeftPart(UriPartial.Authority)).AllowAnyHeader().AllowAnyMethod());
            webApp.Use(RequestHandlerMiddleware);
            // The wait covers only the start: a bind failure surfaces here, then the server runs in
            // the background until Stop.
            webApp.StartAsync().GetAwaiter().GetResult();

            _WebApp = webApp;
        }

        /// <summary>
        /// Останавливает "localhost" сервер.
        /// </summary>
        public void Stop()
        {
            if (_WebApp == null)
            {
                return;
            }

            // Blocking waits are used because Stop is synchronous; ConfigureAwait(false) keeps the
            // continuation off the UI context.
            _WebApp.StopAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            _WebApp.DisposeAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            _WebApp = null;
        }

        /// <summary>
        /// Регистрирует указанный обработчик для обработки запросов с определенным путём.
        /// </summary>
        /// <param name="path">Путь запроса.</param>
        /// <param name="handler">Обработчик запроса.</param>
        public void AddEndpoint(string path, Func<HttpContext, Task> handler)
        {
            // Registering the same path again replaces the previous handler instead of throwing.
            _Endpoints[path] = handler;
        }

        /// <summary>
        /// Удаляет регистрацию обработчика для обработки запросов с указанным путём.
        /// </summary>
        /// <param name="path">Путь запроса.</param>
        public void RemoveEndpoint(string path)
        {
            _Endpoints.TryRemove(path, out _);
        }

        /// <summary>
        /// Внутренний. Обрабатывает вхлдящие запросы к "localhost" серверу.
        /// </summary>
        /// <param name="context">Контекст выполнения запроса.</param>
        /// <param name="next">Обработчик запроса.</param>
        /// <returns>Асинхронная задача.</returns>
        private async Task RequestHandlerMiddleware(HttpContext context, Func<Task> next)
        {
            // Path lookup is exact and case-sensitive per the dictionary's default comparer;
            // unmatched paths just fall through.
            if(_Endpoints.GetValueOrDefault(context.Request.Path) is Func<HttpContext, Task> endpoint)
            {
                await endpoint(context);
            }

            // next runs even after a handler has handled the request, so later pipeline stages can
            // still act on it.
            await next();
        }
    }
}
