using Microsoft.EntityFrameworkCore;
using Welletec.Data;

namespace Welletec.Calculations.Web.Server.Repositories;

/// <summary>
/// Создание, обновление и версия хранилища данных; наследники задают поставщика.
/// </summary>
internal abstract class RepositoryManager(RepositoryLocation location)
{
	/// <summary> Расположение хранилища </summary>
	protected RepositoryLocation Location { get; } = location;

	/// <summary> Команда, создающая триггер удаления дочерних расчётов </summary>
	protected abstract string CreateTriggerCommand { get; }

	/// <summary> Создать контекст базы данных </summary>
	public abstract Repository CreateRepository();

	/// <summary> Корень дерева расчётов: редактор создаёт и вставляет в него расчёты верхнего уровня </summary>
	public static readonly Guid RootCalculationId = new("C18D2606-0441-4FEF-A34F-12B816B70245");

	/// <summary> Создать базу данных (если её нет) и её структуру с записью о текущей версии и корнем дерева расчётов </summary>
	public async Task CreateAsync(CancellationToken cancellationToken)
	{
		await using var repository = CreateRepository();

		// A database that already holds tables is left as it is.
		if (await repository.Database.EnsureCreatedAsync(cancellationToken))
		{
			await repository.Database.ExecuteSqlRawAsync(CreateTriggerCommand, cancellationToken);
			repository.Calculations.Add(new Entities.Calculation { Id = RootCalculationId, Name = "Справочник расчётов" });
			await repository.SaveChangesAsync(cancellationToken);
		}
	}

	/// <summary> Обновить структуру хранилища до текущей версии </summary>
	public async Task UpdateAsync(CancellationToken cancellationToken)
	{
		if (GetVersion() < Versions.Current)
			await UpdateFromVersion40Async(cancellationToken);
	}

	/// <summary> Версия хранилища из таблицы метаданных </summary>
	public Version GetVersion()
	{
		using var repository = CreateRepository();
		return Version.Parse(repository.Metadata.AsNoTracking().Single(item => item.Name == "Version").Value);
	}

	/// <summary> Обновить хранилище версии 4.0 до 24.1.0.1 </summary>
	protected abstract Task UpdateFromVersion40Async(CancellationToken cancellationToken);
}

/// <summary>
/// Выбор менеджера хранилища по поставщику из расположения (postgresql://..., mssql://...).
/// </summary>
internal static class RepositoryManagerFactory
{
	public static RepositoryManager Create(RepositoryLocation location) => location.Provider switch
	{
		RepositoryLocation.PostgreSql => new PostgreSQL.RepositoryManager(location),
		RepositoryLocation.MsSql => new MsSQL.RepositoryManager(location),
		_ => throw new NotSupportedException($"Поставщик хранилища данных \"{location.Provider}\" не поддерживается."),
	};
}
