/*
 * Upgrades an existing repository database in place. The location is taken from --location, or,
 * when that is empty, from Repository.Location in the server JSON config named by --config; with
 * neither set, the command fails. RepositoriesManager.UpdateRepositoryAsync then does the work.
 * Any exception is logged and mapped to exit code 1, and success returns 0.
 */
using Welletec.Common.Web.Server.Configuration;
using Welletec.Common.Web.Repositories;
using Serilog;
using System;
using System.CommandLine;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Data;

namespace Welletec.Common.Web.Configurator.Commands
{
    internal class UpdateDatabaseCommand : Command
    {
        private readonly ILogger _Logger;

        public UpdateDatabaseCommand()
            : base("update-database", Resources.PerformsDatabaseUpdate)
        {
            _Logger = Log.ForContext<UpdateDatabaseCommand>();

            // Both options default to an empty string, so Execute only needs IsNullOrEmpty checks
            // to tell an omitted value from a given one.
            _ConfigOption = new Option<string>("--config", "-c")
            {
                Description = Resources.FullPathToServerConfigFile,
                Hidden = false,
                Arity = ArgumentArity.ZeroOrOne,
                DefaultValueFactory = _ => string.Empty
            };
            _LocationOption = new("--location", "-l")
            {
                Description = Resources.DatabaseLocation,
                Arity = ArgumentArity.ZeroOrOne,
                DefaultValueFactory = _ => string.Empty
            };

            Add(_ConfigOption);
            Add(_LocationOption);
            SetAction(Execute);
        }

        readonly Option<string> _ConfigOption;
        readonly Option<string> _LocationOption;

        private async Task<int> Execute(ParseResult parseResult, CancellationToken cancellationToken)
        {
            try
            {
                var configFile = parseResult.GetValue(_ConfigOption);
                var locationString = parseResult.GetValue(_LocationOption);

                // если не указано местоположение БД берем из конфигурации
                if (string.IsNullOrEmpty(locationString))
                {
                    if (string.IsNullOrEmpty(configFile))
                    {
                        throw new InvalidOperationException(Resources.CommandParametersAreNotSet);
                    }

                    // The config file is read only when --location is absent, so a given
                    // --location wins even if --config also points at a file.
                    var serverConfigText = await File.ReadAllTextAsync(configFile, cancellationToken);
                    var serverConfig = JsonSerializer.Deserialize<ServerConfig>(serverConfigText);

                    if (serverConfig is null)
                    {
                        throw new InvalidOperationException("Файл с настройками сервера имеет неверный формат.");
                    }

                    if (string.IsNullOrEmpty(serverConfig.Repository.Location))
                    {
                        throw new InvalidOperationException("Расположение хранилища не задано в настройках сервера.");
                    }

                    locationString = serverConfig.Repository.Location;
                }

                // The second argument is passed as null, as in the create command, and the same
                // cancellation token is passed on.
                await RepositoriesManager.UpdateRepositoryAsync(new RepositoryLocation(locationString), null, cancellationToken);

                _Logger.Information(Resources.DatabaseHasBeenUpdated);
                return 0;
            }

            catch (Exception ex)
            {
                // Returning 1 rather than rethrowing lets Program hand the exit code straight back
                // to the shell.
                _Logger.Error(ex, Resources.FailedToUpdateDatabase);
                return 1;
            }
        }
    }
}
