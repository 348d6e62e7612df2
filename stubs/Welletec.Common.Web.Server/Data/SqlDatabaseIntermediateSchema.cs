// Stand-in for the maker's Welletec.Data.SqlDatabaseIntermediateSchema (not served by any registry): the tables and
// columns of an SQL database read from an XML description
// <schema><table name="..."><column name="..." type="guid|string|int|bool" />...</table>...</schema>,
// tables in the order their rows are loaded, names quoted for the provider.
using System.Xml.Linq;

namespace Welletec.Data;

/// <summary>
/// Промежуточная схема базы данных: таблицы и их столбцы.
/// </summary>
public class SqlDatabaseIntermediateSchema
{
	public SqlDatabaseIntermediateSchema(XElement schema, string provider)
	{
		Provider = provider;
		Tables = schema.Elements("table")
			.Select(table => new SqlDatabaseIntermediateTable(
				(string)table.Attribute("name"),
				table.Elements("column").Select(column => new SqlDatabaseIntermediateColumn((string)column.Attribute("name"), (string)column.Attribute("type") ?? "string")).ToList()))
			.ToList();
	}

	/// <summary>
	/// Поставщик базы данных ("postgresql", "mssql").
	/// </summary>
	public string Provider { get; }

	/// <summary>
	/// Таблицы в порядке загрузки данных.
	/// </summary>
	public IReadOnlyList<SqlDatabaseIntermediateTable> Tables { get; }

	/// <summary>
	/// Имя таблицы или столбца в кавычках поставщика.
	/// </summary>
	public string Quote(string name) => Provider == RepositoryLocation.MsSql
		? $"[{name.Replace("]", "]]")}]"
		: $"\"{name.Replace("\"", "\"\"")}\"";
}

/// <summary>
/// Таблица промежуточной схемы.
/// </summary>
public record SqlDatabaseIntermediateTable(string Name, IReadOnlyList<SqlDatabaseIntermediateColumn> Columns);

/// <summary>
/// Столбец промежуточной схемы.
/// </summary>
public record SqlDatabaseIntermediateColumn(string Name, string Type)
{
	/// <summary>
	/// Значение столбца из текста архива.
	/// </summary>
	public object Parse(string text) => text is null ? DBNull.Value : Type switch
	{
		"guid" => Guid.Parse(text),
		"int" => int.Parse(text, System.Globalization.CultureInfo.InvariantCulture),
		"bool" => bool.Parse(text),
		_ => text
	};

	/// <summary>
	/// Текст значения столбца для архива.
	/// </summary>
	public static string Format(object value) => value is DBNull or null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
}
