/*
 * Exports the products-kits data of a repository into a file. It finds the repository location the
 * same way as the other configurator commands: --location first, otherwise Repository.Location
 * from the server config given by --config. It then requires --file. A schema embedded in the
 * assembly selects what is written, and SqlDatabaseIntermediateArchive.Save writes it to the file
 * while reporting progress to the log. Any exception is logged and yields exit code 1; success
 * yields 0.
 */
using Welletec.Common.Web.Server.Configuration;
using Welletec.Data;
using Welletec.Extensions;
using Serilog;
using System;
using System.CommandLine;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Welletec.Common.Web.Configurator.Commands
{
    internal class ExportProductsKitsCommand : Command
    {
        private readonly ILogger _Logger;
        private readonly IProgress<string> _ProgressLogger;

        public ExportProductsKitsCommand()
            : base("export-products-kits", Resources.PerformsExportProductsKits)
        {
            _Logger = Log.ForContext<ExportProductsKitsCommand>();
            // One progress adapter is created per command instance and handed to the archive save,
            // so its messages land in this command's log context.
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
            // ExactlyOne only constrains a --file that is actually supplied. When the option is
            // omitted, the empty default reaches Execute and is rejected there.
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

                // This check runs after the location is resolved, so when both settings are absent
                // the missing database setting is reported first.
                if (string.IsNullOrEmpty(filePath))
                {
                    throw new InvalidOperationException("Путь до файла не задан.");
                }

                var repositoryLocation = new RepositoryLocation(locationString);

                _Logger.Information(Resources.ExportProductsKitsToFile_, filePath);

                // The import command loads the same embedded schema file, so a file exported here
                // matches what import expects.
                var schemaText = Assembly.GetExecutingAssembly().GetTextResource(@"Files\ProductsKitsIntermediateSchema.xml");
                var schemaXml = XDocument.Parse(schemaText);
                // The schema is bound to the provider taken from the location string, so the same
                // XML description is applied to that repository's database.
                var schema = new SqlDatabaseIntermediateSchema(schemaXml.Root, repositoryLocation.Provider);

                SqlDatabaseIntermediateArchive.Save(repositoryLocation, filePath, schema, _ProgressLogger);

                _Logger.Information(Resources.ProductsKitsDataExported);

                return 0;
            }

            catch (Exception ex)
            {
                // Exit code 1 tells the caller the export failed; the exception details go only to
                // the log.
                _Logger.Error(ex, Resources.FailedToExportProductsKitsData);
                return 1;
            }
        }
    }
}
