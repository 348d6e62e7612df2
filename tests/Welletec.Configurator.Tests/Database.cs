using Npgsql;
using Xunit;

// Both configurators set the static Serilog logger: their runs are not interleaved.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welletec.Configurator.Tests;

/// <summary>
/// A throw-away PostgreSQL database with a unique name (127.0.0.1:5432, postgres/postgres), dropped on dispose.
/// </summary>
sealed class Database : IDisposable
{
	/// <summary>
	/// Pooling is off, so closed connections are really closed.
	/// </summary>
	const string Server = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Pooling=false";

	public string Name { get; } = "cfg_test_" + Guid.NewGuid().ToString("N");

	public string ConnectionString => $"{Server};Database={Name}";

	public string Location => "postgresql://" + ConnectionString;

	public List<object[]> Query(string sql, params object[] values)
	{
		using var connection = new NpgsqlConnection(ConnectionString);
		connection.Open();
		using var command = new NpgsqlCommand(sql, connection);
		foreach (var value in values)
			command.Parameters.Add(new NpgsqlParameter { Value = value });
		using var reader = command.ExecuteReader();
		var rows = new List<object[]>();
		while (reader.Read())
		{
			var row = new object[reader.FieldCount];
			// GetValues fills the array, with NULL as DBNull.Value.
			reader.GetValues(row);
			rows.Add(row);
		}
		return rows;
	}

	public void Dispose()
	{
		// The connection goes to the postgres database, since a database cannot be dropped from a
		// connection to it.
		using var connection = new NpgsqlConnection(Server + ";Database=postgres");
		connection.Open();
		// IF EXISTS lets a test that never created the database dispose without error; FORCE ends
		// any connections still open to it.
		using var command = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{Name}\" WITH (FORCE)", connection);
		command.ExecuteNonQuery();
	}
}
