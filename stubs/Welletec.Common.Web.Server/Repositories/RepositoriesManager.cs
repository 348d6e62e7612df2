// Stand-in for the common server's repositories manager (Welletec.Common.Web.Repositories, not served by any registry):
// creates and updates the common database (the products-kits tables) on PostgreSQL or MS SQL Server and imports an
// archive saved by SqlDatabaseIntermediateArchive into it.
using System.Data.Common;
using System.Xml.Linq;
using Microsoft.Data.SqlClient;
using Npgsql;
using Welletec.Data;

namespace Welletec.Common.Web.Repositories;

/// <summary>
/// Управление хранилищами общего сервера.
/// </summary>
public static class RepositoriesManager
{
	// Таблицы комплектов продуктов: те же, что описывает промежуточная схема конфигуратора.
	private const string _PostgreSqlTables = """
		CREATE TABLE IF NOT EXISTS "ProductsKits" ("Id" uuid NOT NULL PRIMARY KEY, "Name" varchar(255) NOT NULL);
		CREATE TABLE IF NOT EXISTS "ProductsKitsProducts" (
			"ProductsKitId" uuid NOT NULL REFERENCES "ProductsKits" ("Id") ON DELETE CASCADE, "ProductId" uuid NOT NULL,
			"WebServerRemoteAddress" varchar(255) NULL, "WebServerIdentifier" varchar(255) NULL, "DatabaseConfiguration" varchar(255) NULL,
			PRIMARY KEY ("ProductsKitId", "ProductId"));
		""";

	private const string _MsSqlTables = """
		IF OBJECT_ID(N'[ProductsKits]', N'U') IS NULL
			CREATE TABLE [ProductsKits] ([Id] uniqueidentifier NOT NULL PRIMARY KEY, [Name] nvarchar(255) NOT NULL);
		IF OBJECT_ID(N'[ProductsKitsProducts]', N'U') IS NULL
			CREATE TABLE [ProductsKitsProducts] (
				[ProductsKitId] uniqueidentifier NOT NULL REFERENCES [ProductsKits] ([Id]) ON DELETE CASCADE, [ProductId] uniqueidentifier NOT NULL,
				[WebServerRemoteAddress] nvarchar(255) NULL, [WebServerIdentifier] nvarchar(255) NULL, [DatabaseConfiguration] nvarchar(255) NULL,
				PRIMARY KEY ([ProductsKitId], [ProductId]));
		""";

	/// <summary>
	/// Регистрирует поставщиков баз данных под именами, которые принимает <see cref="RepositoryLocation.Provider"/>.
	/// </summary>
	public static void Initialize()
	{
		DbProviderFactories.RegisterFactory(RepositoryLocation.PostgreSql, NpgsqlFactory.Instance);
		DbProviderFactories.RegisterFactory(RepositoryLocation.MsSql, SqlClientFactory.Instance);
	}

	/// <summary>
	/// Создает базу данных, если ее нет, и ее таблицы.
	/// </summary>
	public static async Task CreateRepositoryAsync(RepositoryLocation location, IProgress<string> progress, CancellationToken cancellationToken)
	{
		var factory = DbProviderFactories.GetFactory(location.Provider);
		var builder = factory.CreateConnectionStringBuilder()!;
		builder.ConnectionString = location.Parameters;

		// База данных создается из служебной базы того же сервера.
		string database, exists, create;
		if (builder is SqlConnectionStringBuilder sql)
		{
			database = sql.InitialCatalog;
			sql.InitialCatalog = "master";
			exists = "SELECT 1 FROM sys.databases WHERE name = @name";
			create = $"CREATE DATABASE [{database.Replace("]", "]]")}]";
		}
		else
		{
			var npgsql = (NpgsqlConnectionStringBuilder)builder;
			database = npgsql.Database;
			npgsql.Database = "postgres";
			exists = "SELECT 1 FROM pg_database WHERE datname = @name";
			create = $"CREATE DATABASE \"{database.Replace("\"", "\"\"")}\"";
		}

		await using (var connection = factory.CreateConnection()!)
		{
			connection.ConnectionString = builder.ConnectionString;
			await connection.OpenAsync(cancellationToken);

			await using var command = connection.CreateCommand();
			command.CommandText = exists;
			var parameter = command.CreateParameter();
			parameter.ParameterName = "@name";
			parameter.Value = database;
			command.Parameters.Add(parameter);

			if (await command.ExecuteScalarAsync(cancellationToken) is null)
			{
				command.CommandText = create;
				command.Parameters.Clear();
				await command.ExecuteNonQueryAsync(cancellationToken);
				progress?.Report($"База данных {database} создана.");
			}
		}

		await UpdateRepositoryAsync(location, progress, cancellationToken);
	}

	/// <summary>
	/// Добавляет в базу данных недостающие таблицы.
	/// </summary>
	public static async Task UpdateRepositoryAsync(RepositoryLocation location, IProgress<string> progress, CancellationToken cancellationToken)
	{
		await using var connection = OpenConnection(location);
		await using var command = connection.CreateCommand();
		command.CommandText = location.Provider == RepositoryLocation.MsSql ? _MsSqlTables : _PostgreSqlTables;
		await command.ExecuteNonQueryAsync(cancellationToken);
	}

	/// <summary>
	/// Загружает в базу данных архив, сохраненный <see cref="SqlDatabaseIntermediateArchive.Save"/>: таблицы берутся из самого архива.
	/// </summary>
	public static void ImportRepository(RepositoryLocation location, RepositoryLocation file, IProgress<string> progress)
	{
		var schema = new SqlDatabaseIntermediateSchema(XDocument.Load(file.Parameters).Root, location.Provider);
		SqlDatabaseIntermediateArchive.Load(location, file.Parameters, schema, progress);
	}

	/// <summary>
	/// Открывает подключение к базе данных через зарегистрированного поставщика.
	/// </summary>
	internal static DbConnection OpenConnection(RepositoryLocation location)
	{
		var connection = DbProviderFactories.GetFactory(location.Provider).CreateConnection()!;
		connection.ConnectionString = location.Parameters;
		connection.Open();
		return connection;
	}
}
