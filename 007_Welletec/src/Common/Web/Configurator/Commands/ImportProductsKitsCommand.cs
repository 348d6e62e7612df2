/*
 * Loads products-kits data from a file into an existing repository, the reverse of the export
 * command. The repository location is --location if given, else Repository.Location from the
 * server JSON config named by --config. Once the location is known, --file is required. The file
 * is read through SqlDatabaseIntermediateArchive.Load using the schema embedded in the assembly,
 * with progress messages written to the log. The method returns 0 on success and 1 after logging
 * any exception, including cancellation during the config read.
 */
using Welletec.Common.Web.Server.Configuration;
using Welletec.Data;
using Serilog;
using System;
using System.CommandLine;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Welletec.Extensions;

namespace Welletec.Common.Web.Configurator.Commands
{
    internal class ImportProductsKitsCommand : Command
    {
        private readonly ILogger _Logger;

        /// <summary>
        /// Passed to the archive load so each progress message becomes an Information log entry
        /// with this command's context.
        /// </summary>
        private readonly IProgress<string> _ProgressLogger;

        public ImportProductsKitsCommand()
            : base("import-products-kits", Resources.PerformsImportProductsKits)
        {
            _Logger = Log.ForContext<ImportProductsKitsCommand>();
            _ProgressLogger = new ProgressLogger(_Logger);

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
            // Not marked required: omitting --file leaves the empty default, which Execute rejects
            // with an exception.
            _FilePathOption = new("--file", "-f")
            {
                Description = Welletec.Resources.PathToFile,
                Arity = ArgumentArity.ExactlyOne,
                DefaultValueFactory = _ => string.Empty
            };

            Add(_ConfigOption);
            Add(_LocationOption);
            Add(_FilePathOption);
            SetAction(Execute);
        }

        readonly Option<string> _ConfigOption;
        readonly Option<string> _LocationOption;
        readonly Option<string> _FilePathOption;
        private async Task<int> Execute(ParseResult parseResult, CancellationToken cancellationToken)
        {            
            try
            {
                var configFile = parseResult.GetValue(_ConfigOption);
                var locationString = parseResult.GetValue(_LocationOption);
                var filePath = parseResult.GetValue(_FilePathOption);

                // если не указано местоположение БД берем из конфигурации
                if (string.IsNullOrEmpty(locationString))
                {
                    // Without a location and without a config file the command has nothing to
                    // resolve, so it fails before reading any file.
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

                    locationString = serverConfig.Repository.Location;
                }

                // The file check comes after location resolution, so when both are missing the
                // location error is the one reported.
                if (string.IsNullOrEmpty(filePath))
                {
                    throw new InvalidOperationException("Путь до файла не задан.");
                }

                var repositoryLocation = new RepositoryLocation(locationString);

                _Logger.Information(Resources.ImportProductsKitsFromFile_, filePath);

                var schemaText = Assembly.GetExecutingAssembly().GetTextResource(@"Files\ProductsKitsIntermediateSchema.xml");
                var schemaXml = XDocument.Parse(schemaText);
                // Building the schema with the repository's provider ties the embedded XML
                // description to the database the location points at. The export command builds it
                // the same way, which keeps both directions consistent.
                var schema = new SqlDatabaseIntermediateSchema(schemaXml.Root, repositoryLocation.Provider);

                SqlDatabaseIntermediateArchive.Load(repositoryLocation, filePath, schema, _ProgressLogger);

                _Logger.Information(Resources.ProductsKitsDataImported);

                return 0;
            }

            catch (Exception ex)
            {
                // Failures are logged and returned as exit code 1 instead of being rethrown.
                _Logger.Error(ex, Resources.FailedToImportProductsKitsData);
                return 1;
            }
        }
    }
}
