/*
 * Creates the repository database from the command line, then optionally fills it from an archive
 * file. The location comes from --location, or else from Repository.Location in the server JSON
 * config named by --config. A given --location wins, and the config file is then never read. Every
 * failure, including a cancelled config read, is caught in Execute, logged, and turned into exit
 * code 1. Success, a skipped archive and a missing archive all give 0.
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
    internal class CreateDatabaseCommand : Command
    {
        private readonly ILogger _Logger;

        public CreateDatabaseCommand()
            : base("create-database", Resources.PerformsDatabaseCreation)
        {
            _Logger = Log.ForContext<CreateDatabaseCommand>();

            // All three options are optional and default to an empty string, so Execute can test
            // each one with string.IsNullOrEmpty and never needs a null check.
            _ConfigOption = new("--config", "-c")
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
            _ArcheveOption = new("--archive", "-a")
            {
                Description = Resources.FullPathToDatabaseArchiveFile,
                Arity = ArgumentArity.ZeroOrOne,
                DefaultValueFactory = static _ => string.Empty
            };

            Add(_ConfigOption);
            Add(_LocationOption);
            Add(_ArcheveOption);
            SetAction(Execute);
        }

        readonly Option<string> _ConfigOption;
        readonly Option<string> _LocationOption;
        readonly Option<string> _ArcheveOption;
        /// <summary>
        /// Returns the process exit code: 0 on success, 1 on any caught exception.
        /// </summary>
        private async Task<int> Execute(ParseResult parseResult, CancellationToken cancellationToken)
        {
            try
            {
                var configFile = parseResult.GetValue(_ConfigOption);
                var locationString = parseResult.GetValue(_LocationOption);

                // если не указано местоположение БД берем из конфигурации
                if (string.IsNullOrEmpty(locationString))
                {
                    // With neither --location nor --config there is nowhere to find the database,
                    // so the command fails before touching any file.
                    if (string.IsNullOrEmpty(configFile))
                    {
                        throw new InvalidOperationException(Resources.CommandParametersAreNotSet);
                    }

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

                    // Example: create-database -c server.json, where the file holds a
                    // Repository.Location, creates the database at that location.
                    locationString = serverConfig.Repository.Location;
                }

                var repositoryLocation = new RepositoryLocation(locationString);
                // The database must exist before the archive step below, which imports into this
                // same location.
                await RepositoriesManager.CreateRepositoryAsync(repositoryLocation, null, cancellationToken);

                _Logger.Information(Resources.DatabaseHasBeenCreated);

                var archeveFilePath = parseResult.GetValue(_ArcheveOption);

                // не требуется заполнять базу из архива
                if (string.IsNullOrEmpty(archeveFilePath))
                {
                    return 0;
                }

                // архив отсутствует или указан неверно, фиксируем предупреждение но не падаем
                if (!File.Exists(archeveFilePath))
                {
                    _Logger.Warning(Resources.DatabaseArchiveFileNotFound);
                    return 0;
                }

                RepositoriesManager.ImportRepository(repositoryLocation, new RepositoryLocation("file://" + archeveFilePath), new ProgressLogger(_Logger));

                return 0;
            }

            catch (Exception ex)
            {
                // Exceptions from config parsing, repository creation and import all end here, so
                // the process exit code reports the failure instead of an exception.
                _Logger.Error(ex, Resources.FailedToCreateDatabse);
                return 1;
            }
        }
    }
}
