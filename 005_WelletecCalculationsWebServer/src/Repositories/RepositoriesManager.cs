using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Welletec.Data;

namespace Welletec.Calculations.Web.Server.Repositories;

/// <summary> Состояние хранилища данных </summary>
internal enum RepositoryStatus
{
	/// <summary> Хранилище текущей версии </summary>
	Actual = 0,

	/// <summary> Базы данных нет (или не заданы параметры подключения) </summary>
	NotExists = 1,

	/// <summary> База данных есть, но её структура не создана </summary>
	Empty = 2,

	/// <summary> Хранилище старой версии, требуется обновление </summary>
	RequiresUpdate = 3,
}

/// <summary>
/// Операции над хранилищами, заданными расположением.
/// </summary>
internal static partial class RepositoriesManager
{
	/// <summary> Определить состояние хранилища </summary>
	public static async Task<RepositoryStatus> GetRepositoryStatusAsync(RepositoryLocation location, CancellationToken cancellationToken)
	{
		var manager = RepositoryManagerFactory.Create(location);
		await using var repository = manager.CreateRepository();
		var creator = repository.GetService<IRelationalDatabaseCreator>();

		if (!await creator.ExistsAsync(cancellationToken))
			return RepositoryStatus.NotExists;

		if (!await creator.HasTablesAsync(cancellationToken))
			return RepositoryStatus.Empty;

		return manager.GetVersion() < Versions.Current ? RepositoryStatus.RequiresUpdate : RepositoryStatus.Actual;
	}
}
