/*
 * Entry point of the configurator. It makes sure the config file exists and builds Serilog from
 * that file and from LOG_-prefixed environment variables. It then parses the arguments and runs
 * one of four database commands. Parse errors are logged and return 1. Otherwise the chosen
 * command's result is returned.
 */
using System;
using System.CommandLine;
using System.CommandLine.Parsing;
using System.IO;
using System.Threading.Tasks;
using Welletec.Calculations.Web.Configurator.Commands;
using Microsoft.Extensions.Configuration;
using Serilog;

namespace Welletec.Calculations.Web.Configurator;

public static class Program
{
    [STAThread]
    public static async Task<int> Main(string[] args)
    {
        AssemblyResolver.Activate();

        return await Run(args);
    }

    private static async Task<int> Run(string[] args)
    {
        ConfigurationUpdater.Update();
        var configuration = new ConfigurationBuilder()
            .SetBasePath(Directory.GetCurrentDirectory())
            .AddJsonFile(ConfigurationFiles.Config.FullName, optional: true, reloadOnChange: false)
            .AddEnvironmentVariables("LOG_")
            .Build();
        // This must run before the commands are constructed. Each command calls Log.ForContext in
        // its constructor and would otherwise capture the logger that was in place before this
        // line.
        Log.Logger = new LoggerConfiguration().ReadFrom.Configuration(configuration).CreateLogger();

        var rootCommand = new RootCommand(Resources.ServerConfigurationUtility)
        {
            new CreateDatabaseCommand(),
            new UpdateDatabaseCommand(),
            new ExportDatabaseCommand(),
            new ImportDatabaseCommand()
        };

        var parsed = rootCommand.Parse(args);
        var errors = parsed.Errors;

        // On parse errors the method stops here without invoking any command action.
        if (errors.Count > 0)
        {
            foreach (var error in errors)
                Log.Error(error.Message);
            return 1;
        }

        int result = 0;
        try
        {
            result = await parsed.InvokeAsync();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Something went wrong");
        }
        finally
        {
            // Flushes buffered log events on every path before the process exits.
            await Log.CloseAndFlushAsync();
        }

        return result;
    }
}
