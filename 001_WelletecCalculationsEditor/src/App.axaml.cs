/*
 * Sets up the Avalonia application: it loads its XAML, logs unhandled exceptions process-wide and,
 * under a classic desktop lifetime, opens the main window and logs the exit code at shutdown. All
 * logging uses one Serilog logger tagged with App.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data.Core.Plugins;
using Avalonia.Markup.Xaml;
using Serilog;

namespace Welletec.Calculations.Editor
{
    public class App : Application
    {
        private static readonly Serilog.ILogger Logger = Log.ForContext<App>();

        public override void Initialize()
        {
            AvaloniaXamlLoader.Load(this);

            AppDomain.CurrentDomain.UnhandledException += OnCurrentDomainUnhandledException;
        }

        public override void OnFrameworkInitializationCompleted()
        {
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                // Removes the first entry of Avalonia's global data validator list; this runs once
                // per desktop start, and a second call would remove another entry.
                BindingPlugins.DataValidators.RemoveAt(0);
                desktop.MainWindow = new MainWindow();
                desktop.Exit += OnExit;
            }

            base.OnFrameworkInitializationCompleted();
        }

        private static void OnExit(object? sender, ControlledApplicationLifetimeExitEventArgs e)
        {
            Logger.Information("Завершение приложения выполнено. Код выхода: {ExitCode}", e.ApplicationExitCode);
        }

        private static void OnCurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // A non-Exception thrown object makes this cast null, so the entry is logged without
            // exception details.
            var exception = e.ExceptionObject as Exception;

            // Fatal when the runtime will end the process, otherwise Error.
            if (e.IsTerminating)
                Logger.Fatal(exception, "Произошло критическое исключение, приложение будет завершено");
            else
                Logger.Error(exception, "Произошла непредвиденная ошибка");
        }
    }
}
