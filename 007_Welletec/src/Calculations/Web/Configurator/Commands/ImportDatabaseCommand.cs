/*
 * Defines the import-database console command, which loads the file given by --file into the
 * repository at a resolved location. The location comes from --location. If that is empty, it
 * comes from Repository.Location in the server JSON config named by --config. Progress messages
 * from the import are logged through a ProgressLogger. Every failure is logged and returns exit
 * code 1, and success returns 0.
 */
using System;
using System.CommandLine;
using System.CommandLine.Parsing;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Welletec.Calculations.Web.Server.Configuration;
using Welletec.Calculations.Web.Server.Repositories;
using Welletec.Data;
using Serilog;

namespace Welletec.Calculations.Web.Configurator.Commands;

class ImportDatabaseCommand : Command
{
	private readonly ILogger _Logger;
	/// <summary>
	/// Created once per command instance, so import progress is written under this command's log
	/// context.
	/// </summary>
	private readonly IProgress<string> _ProgressLogger;
	private readonly Option<string> _ConfigOption;
	private readonly Option<string> _LocationOption;
	private readonly Option<string> _FilePathOption;

	public ImportDatabaseCommand() : base("import-database", Resources.PerformsDatabaseImport)
	{
		_Logger = Log.ForContext<ImportDatabaseCommand>();
		_ProgressLogger = new ProgressLogger(_Logger);

		_ConfigOption = new Option<string>("--config", "-c")
		{
			Description = Resources.FullPathToServerConfigFile,
			Hidden = false,
			Arity = ArgumentArity.ZeroOrOne,
			DefaultValueFactory = _ => string.Empty
		};
		_LocationOption = new Option<string>("--location", "-l")
		{
			Description = Resources.DatabaseLocation,
			Arity = ArgumentArity.ZeroOrOne,
			DefaultValueFactory = _ => string.Empty
		};
		_FilePathOption = new Option<string>("--file", "-f")
		{
			Description = Welletec.Resources.PathToFile,
			Arity = ArgumentArity.ExactlyOne,
			DefaultValueFactory = _ => string.Empty
		};

		Add(_ConfigOption);
		Add(_LocationOption);
		Add(_FilePathOption);

		// Execute receives the parsed values, and its int result flows back through InvokeAsync to
		// Program.
		SetAction(Execute);
	}

	private async Task<int> Execute(ParseResult parseResult, CancellationToken cancellationToken)
	{
		try
		{
			var serverConfigPath = parseResult.GetValue(_ConfigOption);
			var location = parseResult.GetValue(_LocationOption);
			var filePath = parseResult.GetValue(_FilePathOption);

			// The config file is consulted only when --location is empty. A given location makes
			// --config irrelevant.
			if (string.IsNullOrEmpty(location))
			{
				if (string.IsNullOrEmpty(serverConfigPath))
					throw new InvalidOperationException(Resources.CommandParametersAreNotSet);

				var json = await File.ReadAllTextAsync(serverConfigPath, cancellationToken);
				var serverConfig = JsonSerializer.Deserialize<ServerConfig>(json)
					?? throw new InvalidOperationException("Файл с настройками сервера имеет неверный формат.");

				if (string.IsNullOrEmpty(serverConfig.Repository.Location))
					throw new InvalidOperationException("Расположение хранилища не задано в настройках сервера.");

				location = serverConfig.Repository.Location;
			}
			// This check comes after location resolution, so a missing location is reported first.
			if (string.IsNullOrEmpty(filePath))
				throw new InvalidOperationException("Путь до файла не задан.");

			var repositoryLocation = new RepositoryLocation(location);
			var importLocation = new RepositoryLocation($"file://{filePath}");

			// Takes the target repository first and the source archive second, the same argument
			// order ExportRepository uses.
			RepositoriesManager.ImportRepository(repositoryLocation, importLocation, _ProgressLogger);

			_Logger.Information(Resources.DatabaseHasBeenImported);
			return 0;
		}
		catch (Exception ex)
		{
			// Failures in config reading, parameter checks or the import itself are logged here
			// and give exit code 1.
			_Logger.Error(ex, Resources.FailedToImportDatabse);
			return 1;
		}
	}
}
