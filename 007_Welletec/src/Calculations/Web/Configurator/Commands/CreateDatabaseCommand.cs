/*
 * Defines the create-database console command. It resolves a repository location, creates the
 * database there, then imports an archive into it if one is given. The location comes from
 * --location. When that is empty, it comes from Repository.Location in the server JSON config
 * named by --config. Every failure, including unset parameters, is logged and gives exit code 1.
 * Success gives 0, and so does a missing archive file.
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

class CreateDatabaseCommand : Command
{
	private readonly ILogger _Logger;
	private readonly Option<string> _ConfigOption;
	private readonly Option<string> _LocationOption;
	/// <summary>
	/// Stays empty when --archive is not passed, and that skips the import step.
	/// </summary>
	private readonly Option<string> _ArcheveOption;

	public CreateDatabaseCommand() : base("create-database", Resources.PerformsDatabaseCreation)
	{
		_Logger = Log.ForContext<CreateDatabaseCommand>();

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

		_ArcheveOption = new Option<string>("--archive", "-a")
		{
			Description = Resources.FullPathToDatabaseArchiveFile,
			Arity = ArgumentArity.ZeroOrOne,
			DefaultValueFactory = _ => string.Empty
		};

		Add(_ConfigOption);
		Add(_LocationOption);
		Add(_ArcheveOption);

		// System.CommandLine calls Execute with the parsed values, and Program returns its int
		// result as the exit code.
		SetAction(Execute);
	}

	private async Task<int> Execute(ParseResult parseResult, CancellationToken cancellationToken)
	{
		try
		{
			var serverConfigPath = parseResult.GetValue(_ConfigOption);
			var location = parseResult.GetValue(_LocationOption);

			// An explicit --location wins, so the config file is read only when --location is
			// empty. If both are given, --config is ignored.
			if (string.IsNullOrEmpty(location))
			{
				if (string.IsNullOrEmpty(serverConfigPath))
					throw new InvalidOperationException(Resources.CommandParametersAreNotSet);

				var json = await File.ReadAllTextAsync(serverConfigPath, cancellationToken);
				// Deserialize returns null for a JSON document that is just null. That case and a
				// config with an empty repository location both end in exit code 1.
				var serverConfig = JsonSerializer.Deserialize<ServerConfig>(json)
					?? throw new InvalidOperationException("Файл с настройками сервера имеет неверный формат.");

				if (string.IsNullOrEmpty(serverConfig.Repository.Location))
					throw new InvalidOperationException("Расположение хранилища не задано в настройках сервера.");

				location = serverConfig.Repository.Location;
			}

			var repositoryLocation = new RepositoryLocation(location);
			var manager = RepositoryManagerFactory.Create(repositoryLocation);

			// Creation comes first and is logged before the archive is looked at, because the
			// import needs an existing database.
			await manager.CreateAsync(cancellationToken);
			_Logger.Information(Resources.DatabaseHasBeenCreated);

			var archivePath = parseResult.GetValue(_ArcheveOption);
			if (string.IsNullOrEmpty(archivePath))
				return 0;

			// A missing archive file only produces a warning. The database is already created, so
			// the command still reports success.
			if (!File.Exists(archivePath))
			{
				_Logger.Warning(Resources.DatabaseArchiveFileNotFound);
				return 0;
			}

			var progressLogger = new ProgressLogger(_Logger);
			RepositoriesManager.ImportRepository(repositoryLocation, new RepositoryLocation($"file://{archivePath}"), progressLogger);

			return 0;
		}
		catch (Exception ex)
		{
			// Exceptions from all the steps above, including the parameter checks, land here and
			// become exit code 1.
			_Logger.Error(ex, Resources.FailedToCreateDatabse);
			return 1;
		}
	}
}
