/*
 * Program entry point: it activates assembly resolution, updates configuration, builds settings
 * from an optional JSON config file plus LOG_-prefixed environment variables, configures Serilog
 * from them, then runs the Avalonia desktop app. It logs start, exit and any fatal exception
 * before flushing the log.
 */
using Avalonia;
using Avalonia.Logging;
using Welletec.Common;
using Microsoft.Extensions.Configuration;
using Serilog;

namespace Welletec.Calculations.Editor;

public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        AssemblyResolver.Activate();
        Run(args);
    }

    public static AppBuilder BuildAvaloniaApp()
    {
        // Avalonia's own internal messages at Warning and above go to trace output, separate from
        // the Serilog logger.
        return AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .LogToTrace(LogEventLevel.Warning);
    }

    private static void Run(string[] args)
    {
        // Update runs before the builder reads the file, so the settings loaded below reflect it.
        ConfigurationUpdater.Update();
        // The JSON file is optional and not reloaded, so a missing file yields no error.
        var configuration = new ConfigurationBuilder().SetBasePath(AppDomain.CurrentDomain.BaseDirectory).AddJsonFile(ConfigurationFiles.Config.FullName, true, false)
            .AddEnvironmentVariables(prefix: "LOG_").Build();
        Log.Logger = new LoggerConfiguration().ReadFrom.Configuration(configuration).CreateLogger();
        try
        {
            Log.Information("Приложение запущено");
            // This call blocks until the desktop lifetime ends, so the closing message is logged
            // after shutdown.
            BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
            Log.Information("Приложение закрыто");
        }
        catch (Exception ex)
        {
            // The exception is logged, not rethrown, so Main returns normally.
            Log.Fatal(ex, "Критическая ошибка при запуске приложения");
        }
        finally
        {
            Log.CloseAndFlush();
        }
    }
}
