/*
 * Tests call the calculations configurator's Main with command-line arguments and check its exit
 * code, 0 on success and 1 on failure, then inspect the PostgreSQL databases it produced. Fill
 * seeds a database through the repository, while Rows and Schema turn its data and its column
 * layout into JSON strings, so whole databases can be compared with a single equality assertion. A
 * database must first be made by the create-database command before Fill or Rows can use it.
 * Temporary files are removed in finally blocks.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Welletec.Calculations.Web;
using Welletec.Calculations.Web.Server.Repositories;
using Welletec.Calculations.Web.Server.Repositories.Entities;
using Welletec.Data;
using Xunit;
using Program = Welletec.Calculations.Web.Configurator.Program;

namespace Welletec.Configurator.Tests;

public class CalculationsConfiguratorTests
{
	[Fact]
	public async Task UpdateOfACurrentDatabaseChangesNothing()
	{
		using var database = new Database();
		// A missing archive only gives a warning: the database is created all the same.
		Assert.Equal(0, await Program.Main(["create-database", "-l", database.Location, "-a", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json")]));
		Fill(database);
		// The snapshot joins schema and data, so the next step is checked for changing neither
		// structure nor rows.
		var before = Schema(database) + Rows(database);

		Assert.Equal(0, await Program.Main(["update-database", "-l", database.Location]));
		Assert.Equal(before, Schema(database) + Rows(database));
		// A quoted "Version" must appear in the snapshot, so the comparison covers the metadata
		// that create-database wrote and does not pass trivially.
		Assert.Contains("\"Version\"", before);
	}

	[Fact]
	public async Task ExportedRowsComeBackThroughCreateWithArchiveAndImport()
	{
		using var source = new Database();
		using var created = new Database();
		using var imported = new Database();
		var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		var settings = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");
		try
		{
			Assert.Equal(0, await Program.Main(["create-database", "-l", source.Location]));
			Fill(source);
			// The settings file carries repository.location, so export gets its database from -c
			// instead of -l.
			File.WriteAllText(settings, JsonSerializer.Serialize(new { repository = new { location = source.Location } }));
			Assert.Equal(0, await Program.Main(["export-database", "-c", settings, "-f", file]));

			Assert.Equal(0, await Program.Main(["create-database", "-l", created.Location, "-a", file]));
			// A copy created with -a must hold exactly the source rows, with the same Ids.
			Assert.Equal(Rows(source), Rows(created));

			// Import replaces the rows that the database already holds.
			Assert.Equal(0, await Program.Main(["create-database", "-l", imported.Location]));
			Fill(imported);
			Assert.Equal(0, await Program.Main(["import-database", "-l", imported.Location, "-f", file]));
			// Rows that Fill wrote into this database before the import must be gone afterwards.
			Assert.Equal(Rows(source), Rows(imported));
		}
		finally
		{
			File.Delete(file);
			File.Delete(settings);
		}
	}

	/// <summary>
	/// Neither case passes -l or -c, so Main has no database to use and returns 1.
	/// </summary>
	[Theory]
	[InlineData("update-database")]
	[InlineData("export-database", "-f", "archive.json")]
	public async Task WithoutLocationOrSettingsTheCommandFails(params string[] args) =>
		Assert.Equal(1, await Program.Main(args));

	/// <summary>
	/// The trailing -f has no value.
	/// </summary>
	[Fact]
	public async Task AParseErrorFails() =>
		Assert.Equal(1, await Program.Main(["import-database", "-l", "postgresql://Host=127.0.0.1", "-f"]));

	// Two root calculations, a child with a parameter and a requirement, and a table.
	static void Fill(Database database)
	{
		// Each helper opens its own repository and disposes it, so nothing stays tracked between
		// calls.
		using var repository = Repository.Create(new RepositoryLocation(database.Location));
		var root = new Calculation { Id = Guid.NewGuid(), Name = "Группа", Slide = [1, 2, 3] };
		var child = new Calculation { Id = Guid.NewGuid(), ParentId = root.Id, Name = "Расчёт", Description = "Описание", IsFinal = true };
		repository.Calculations.AddRange(root, child, new Calculation { Id = Guid.NewGuid(), Name = "Другая группа" });
		repository.Parameters.Add(new Parameter
		{
			Id = Guid.NewGuid(), CalculationId = child.Id, Name = "Длина", Designation = "L", ValueType = ParameterValueType.Double,
			ValueSourceType = ValueSourceType.User, ValueSource = """{"value":1.5}""", IsVisible = true, OrderStep = 1
		});
		repository.Requirements.Add(new Requirement { Id = Guid.NewGuid(), CalculationId = child.Id, Name = "Марка", Value = "Ст3" });
		repository.Tables.Add(new Table { Id = Guid.NewGuid(), Name = "Таблица", Content = """{"rows":[]}""", MUnitId = "V" + Guid.NewGuid().ToString("N") });
		// One SaveChanges writes the three calculations, the parameter, the requirement and the
		// table together.
		repository.SaveChanges();
	}

	/// <summary>
	/// Every set is read without tracking and sorted by a key, so equal databases serialize to
	/// equal strings whatever order the rows come back in.
	/// </summary>
	static string Rows(Database database)
	{
		using var repository = Repository.Create(new RepositoryLocation(database.Location));
		return JsonSerializer.Serialize(new object[]
		{
			repository.Metadata.AsNoTracking().OrderBy(item => item.Name).ToList(),
			repository.Calculations.AsNoTracking().OrderBy(item => item.Id).ToList(),
			repository.Parameters.AsNoTracking().OrderBy(item => item.Id).ToList(),
			repository.Requirements.AsNoTracking().OrderBy(item => item.Id).ToList(),
			repository.Tables.AsNoTracking().OrderBy(item => item.Id).ToList(),
		});
	}

	/// <summary>
	/// Columns of the public schema sorted by table, then by column name, with their type and
	/// nullability.
	/// </summary>
	static string Schema(Database database) => JsonSerializer.Serialize(database.Query(
		"SELECT table_name, column_name, data_type, is_nullable FROM information_schema.columns WHERE table_schema = 'public' ORDER BY 1, 2"));
}
