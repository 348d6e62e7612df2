using Microsoft.EntityFrameworkCore;
using Welletec.Calculations.Web.Server.Repositories.Entities;
using Welletec.Data;

namespace Welletec.Calculations.Web.Server.Repositories;

/// <summary>
/// Контекст базы данных справочника расчётов; поставщик (PostgreSQL, MS SQL Server) задаёт наследник.
/// </summary>
internal abstract class Repository : DbContext
{
	protected Repository(string connectionString)
	{
		ConnectionString = connectionString;
	}

	/// <summary> Строка подключения </summary>
	public string ConnectionString { get; }

	public DbSet<Calculation> Calculations { get; set; }
	public DbSet<Parameter> Parameters { get; set; }
	public DbSet<Requirement> Requirements { get; set; }
	public DbSet<Table> Tables { get; set; }
	public DbSet<Metadata> Metadata { get; set; }

	/// <summary> Создать контекст базы данных по расположению хранилища </summary>
	public static Repository Create(RepositoryLocation location) => RepositoryManagerFactory.Create(location).CreateRepository();
}

/// <summary>
/// Фабрика контекстов базы данных сервера: хранилище берётся из настроек сервера.
/// </summary>
internal class RepositoryFactory(Configuration.ServerConfig serverConfig) : IDbContextFactory<Repository>
{
	public Repository CreateDbContext() => Repository.Create(new RepositoryLocation(serverConfig.Repository.Location));
}
