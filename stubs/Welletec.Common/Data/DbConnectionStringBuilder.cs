// Stand-in for the maker's Welletec.Data.DbConnectionStringBuilder (not served by any registry): reads the server
// and the database of a repository location through the provider's own connection-string builder (Npgsql, Microsoft.Data.SqlClient).
using Microsoft.Data.SqlClient;
using Npgsql;

namespace Welletec.Data;

/// <summary>
/// Параметры подключения к базе данных, общие для всех поставщиков.
/// </summary>
public sealed class DbConnectionStringBuilder
{
	private DbConnectionStringBuilder(string dataSource, string initialCatalog)
	{
		DataSource = dataSource ?? string.Empty;
		InitialCatalog = initialCatalog ?? string.Empty;
	}

	/// <summary>
	/// Сервер базы данных.
	/// </summary>
	public string DataSource { get; }

	/// <summary>
	/// Имя базы данных.
	/// </summary>
	public string InitialCatalog { get; }

	public static DbConnectionStringBuilder Parse(RepositoryLocation location)
	{
		switch (location.Provider)
		{
			case RepositoryLocation.PostgreSql:
				var npgsql = new NpgsqlConnectionStringBuilder(location.Parameters);
				return new DbConnectionStringBuilder($"{npgsql.Host}:{npgsql.Port}", npgsql.Database);
			case RepositoryLocation.MsSql:
				var sql = new SqlConnectionStringBuilder(location.Parameters);
				return new DbConnectionStringBuilder(sql.DataSource, sql.InitialCatalog);
			default:
				throw new NotSupportedException($"Поставщик хранилища \"{location.Provider}\" не поддерживается.");
		}
	}
}
