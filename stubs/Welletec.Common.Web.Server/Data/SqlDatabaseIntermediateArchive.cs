// Stand-in for the maker's Welletec.Data.SqlDatabaseIntermediateArchive (not served by any registry): saves the rows of
// a schema's tables to an XML file (the schema itself, each table holding its <row column="value" .../> elements, a missing
// attribute standing for NULL) and loads such a file back into a database, replacing the rows of those tables.
using System.Data.Common;
using System.Xml.Linq;
using Welletec.Common.Web.Repositories;

namespace Welletec.Data;

/// <summary>
/// Архив данных базы данных по промежуточной схеме.
/// </summary>
public static class SqlDatabaseIntermediateArchive
{
	/// <summary>
	/// Сохраняет строки таблиц схемы из базы данных в файл.
	/// </summary>
	public static void Save(RepositoryLocation location, string file, SqlDatabaseIntermediateSchema schema, IProgress<string> progress)
	{
		using var connection = RepositoriesManager.OpenConnection(location);
		var root = new XElement("schema");

		foreach (var table in schema.Tables)
		{
			var element = new XElement("table", new XAttribute("name", table.Name),
				table.Columns.Select(column => new XElement("column", new XAttribute("name", column.Name), new XAttribute("type", column.Type))));

			using var command = connection.CreateCommand();
			command.CommandText = $"SELECT {string.Join(", ", table.Columns.Select(column => schema.Quote(column.Name)))} FROM {schema.Quote(table.Name)} ORDER BY 1";

			using (var reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					element.Add(new XElement("row", table.Columns.Select((column, index) =>
						SqlDatabaseIntermediateColumn.Format(reader.GetValue(index)) is { } value ? new XAttribute(column.Name, value) : null)));
				}
			}

			root.Add(element);
			progress?.Report($"Таблица {table.Name}: сохранено строк: {element.Elements("row").Count()}.");
		}

		new XDocument(root).Save(file);
	}

	/// <summary>
	/// Загружает строки таблиц схемы из файла в базу данных, заменяя имеющиеся строки этих таблиц.
	/// </summary>
	public static void Load(RepositoryLocation location, string file, SqlDatabaseIntermediateSchema schema, IProgress<string> progress)
	{
		var archive = XDocument.Load(file).Root;

		using var connection = RepositoriesManager.OpenConnection(location);
		using var transaction = connection.BeginTransaction();

		// Строки удаляются в обратном порядке, чтобы не нарушить внешние ключи.
		foreach (var table in schema.Tables.Reverse())
			Execute(connection, transaction, $"DELETE FROM {schema.Quote(table.Name)}");

		foreach (var table in schema.Tables)
		{
			var rows = archive.Elements("table").Where(element => (string)element.Attribute("name") == table.Name).Elements("row").ToList();
			var sql = $"INSERT INTO {schema.Quote(table.Name)} ({string.Join(", ", table.Columns.Select(column => schema.Quote(column.Name)))}) " +
				$"VALUES ({string.Join(", ", table.Columns.Select((_, index) => $"@p{index}"))})";

			foreach (var row in rows)
				Execute(connection, transaction, sql, table.Columns.Select(column => column.Parse((string)row.Attribute(column.Name))).ToArray());

			progress?.Report($"Таблица {table.Name}: загружено строк: {rows.Count}.");
		}

		transaction.Commit();
	}

	private static void Execute(DbConnection connection, DbTransaction transaction, string sql, params object[] values)
	{
		using var command = connection.CreateCommand();
		command.Transaction = transaction;
		command.CommandText = sql;

		for (var index = 0; index < values.Length; index++)
		{
			var parameter = command.CreateParameter();
			parameter.ParameterName = $"@p{index}";
			parameter.Value = values[index];
			command.Parameters.Add(parameter);
		}

		command.ExecuteNonQuery();
	}
}
