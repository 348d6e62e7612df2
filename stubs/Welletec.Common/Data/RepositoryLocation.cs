// Stand-in for the maker's Welletec.Data.RepositoryLocation (not served by any registry): a repository address
// of the form "provider://parameters", e.g. "postgresql://Host=...;Database=...", "mssql://Data Source=...;Initial Catalog=..."
// or an archive "file:///path/to/file".
namespace Welletec.Data;

/// <summary>
/// Расположение хранилища: поставщик и параметры подключения ("provider://parameters").
/// </summary>
public sealed class RepositoryLocation : IEquatable<RepositoryLocation>
{
	public const string PostgreSql = "postgresql";
	public const string MsSql = "mssql";
	public const string File = "file";

	private const string _Separator = "://";

	public RepositoryLocation(string location)
	{
		ArgumentNullException.ThrowIfNull(location);

		var index = location.IndexOf(_Separator, StringComparison.Ordinal);
		if (index < 0)
		{
			Provider = string.Empty;
			Parameters = location;
		}
		else
		{
			Provider = location[..index].Trim().ToLowerInvariant();
			Parameters = location[(index + _Separator.Length)..];
		}
	}

	/// <summary>
	/// Поставщик: "postgresql", "mssql" или "file".
	/// </summary>
	public string Provider { get; }

	/// <summary>
	/// Строка подключения к базе данных или путь до файла.
	/// </summary>
	public string Parameters { get; }

	public bool Equals(RepositoryLocation other) =>
		other is not null
		&& string.Equals(Provider, other.Provider, StringComparison.OrdinalIgnoreCase)
		&& string.Equals(Parameters, other.Parameters, StringComparison.Ordinal);

	public override bool Equals(object obj) => Equals(obj as RepositoryLocation);

	public override int GetHashCode() => HashCode.Combine(Provider, Parameters);

	public override string ToString() => $"{Provider}{_Separator}{Parameters}";

	public static bool operator ==(RepositoryLocation left, RepositoryLocation right) =>
		left is null ? right is null : left.Equals(right);

	public static bool operator !=(RepositoryLocation left, RepositoryLocation right) => !(left == right);
}
