/*
 * Defines the update-database console command. It initializes UnitsDirectory and then updates the
 * database at a resolved location. The location comes from --location, or, if that is empty, from
 * Repository.Location in the server JSON config given by --config. Any failure is logged with exit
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
using Welletec.Measurements;
using Serilog;

namespace Welletec.Calculations.Web.Configurator.Commands;

class UpdateDatabaseCommand : Command
{
	private readonly ILogger _Logger;
	private readonly Option<string> _ConfigOption;
	private readonly Option<string> _LocationOption;

	public UpdateDatabaseCommand() : base("update-database", Resources.PerformsDatabaseUpdate)
	{
		_Logger = Log.ForContext<UpdateDatabaseCommand>();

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

		Add(_ConfigOption);
		Add(_LocationOption);

		SetAction(Execute);
	}

	private async Task<int> Execute(ParseResult parseResult, CancellationToken cancellationToken)
	{
		try
		{
			// Initialization runs before any parameter is read. Its errors are wrapped in an
			// InvalidOperationException that keeps the original as the inner exception, then fall
			// through to the outer catch.
			try
			{
				await UnitsDirectory.InitializeAsync(cancellationToken);
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException("Не удалось инициализировать справочник единиц измерения", ex);
			}

			var serverConfigPath = parseResult.GetValue(_ConfigOption);
			var location = parseResult.GetValue(_LocationOption);

			// --location takes precedence, and the config file is read only when it is empty.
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

			var repositoryLocation = new RepositoryLocation(location);
			// Uses the same factory as create-database, and UpdateAsync receives the cancellation
			// token from the command-line invocation.
			var manager = RepositoryManagerFactory.Create(repositoryLocation);

			await manager.UpdateAsync(cancellationToken);

			_Logger.Information(Resources.DatabaseHasBeenUpdated);
			return 0;
		}
		catch (Exception ex)
		{
			// The wrapped initialization error and every later failure are logged here with exit
			// code 1.
			_Logger.Error(ex, Resources.FailedToUpdateDatabase);
			return 1;
		}
	}
}
