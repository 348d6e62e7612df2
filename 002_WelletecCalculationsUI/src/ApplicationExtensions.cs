using System;
using System.Collections.Generic;
using System.Linq;
using Welletec.Avalonia;
using CommonWeb = Welletec.Common.Web.Integration;
using Welletec.Common.Web.Integration;

namespace Welletec.Calculations.UI
{
    /// <summary>
    /// Provides extension methods for the <see cref="Avalonia.Application"/> class.
    /// </summary>
    static class ApplicationExtensions
    {
        /// <summary>
        /// Initiates an application shutdown.
        /// </summary>
        /// <param name="app">The instance of the application.</param>
        public static void Shutdown(this global::Avalonia.Application app)
        {
            // A null application is ignored rather than rejected, so shutdown can be requested
            // before the application exists.
            if (app is null)
                return;

            // Lifetimes of other kinds are left untouched, so on them this call does nothing.
            switch (app.ApplicationLifetime)
                {
                case global::Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime desktopLifetime:
                    desktopLifetime.Shutdown();
                    break;
                case global::Avalonia.Controls.ApplicationLifetimes.ISingleViewApplicationLifetime singleViewLifetime:
                    // A single-view lifetime has no shutdown call here; clearing the main view is
                    // the only step this method takes for it.
                    singleViewLifetime.MainView = null;
                    break;
            }
        }

        /// <summary>
        /// Gets the execution context of the application.
        /// </summary>
        /// <param name="app">The instance of the application.</param>
        /// <returns>The execution context of the application.</returns>
        /// <exception cref="Exception">The execution context is not found.</exception>
        public static ExecutionContext GetExecutionContext(this global::Avalonia.Application app)
        {
            if (app is null)
                throw new ArgumentNullException(nameof(app));

            // The context is stored under its type as the resource key, so it must have been added
            // through SetExecutionContext first.
            if (app.Resources[typeof(ExecutionContext)] is not ExecutionContext executionContext)
                throw new KeyNotFoundException("ExecutionContext не найден в ресурсах приложения.");
				
            return executionContext;
        }

        /// <summary>
        /// Sets the execution context of the application.
        /// </summary>
        /// <param name="app">The instance of the application.</param>
        /// <param name="executionContext">The execution context of the application.</param>
        public static void SetExecutionContext(this global::Avalonia.Application app, ExecutionContext executionContext)
        {
            if (app is null)
                throw new ArgumentNullException(nameof(app));

            // Resources.Add uses the type as a unique key, so calling this twice on the same
            // application fails rather than replacing the context.
            app.Resources.Add(typeof(ExecutionContext), executionContext);

            CommonWeb.UserSession userSession = executionContext.AuthenticationManager.UserSession;
            // Any missing link in the session, kit, product or server yields null, and help keeps
            // its previous base address.
            var serverUri = userSession?.ProductsKit?.Products.FirstOrDefault(item => item.Id == Globals.CalculationsId)?.WebServer?.RemoteAddress;

            if (!string.IsNullOrEmpty(serverUri))
            {
                // The address is joined as plain text, so a trailing slash on it gives a double
                // slash in the help path.
                app.SetValue(HtmlHelpProvider.BaseAddressProperty, serverUri + "/help/calculations-editor/");
            }
        }
    }
}
