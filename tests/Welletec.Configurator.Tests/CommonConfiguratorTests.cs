/*
 * Tests call the common configurator's Main and check its exit code and the ProductsKits and
 * ProductsKitsProducts tables, moving kits between two throw-away databases through an XML file.
 * The kit rows are written with raw SQL through Database.Query rather than through a repository.
 * Each test removes its temporary files in a finally block.
 */
using Xunit;
using Program = Welletec.Common.Web.Configurator.Program;

namespace Welletec.Configurator.Tests;

public class CommonConfiguratorTests
{
	[Fact]
	public async Task ProductsKitsGoFromOneDatabaseToAnotherThroughTheFile()
	{
		using var source = new Database();
		using var target = new Database();
		var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
		var kit = Guid.NewGuid();
		var product = Guid.NewGuid();
		try
		{
			Assert.Equal(0, await Program.Main(["create-database", "-l", source.Location]));
			// $1 and $2 are bound in the order of the values passed after the SQL.
			source.Query("""INSERT INTO "ProductsKits" VALUES ($1, 'Комплект')""", kit);
			// The last column is NULL, so the round trip is also checked to keep a null
			// DatabaseConfiguration, which comes back as DBNull.Value.
			source.Query("""INSERT INTO "ProductsKitsProducts" VALUES ($1, $2, 'http://127.0.0.1:5000', 'calculations-server', NULL)""", kit, product);
			Assert.Equal(0, await Program.Main(["export-products-kits", "-l", source.Location, "-f", file]));

			Assert.Equal(0, await Program.Main(["create-database", "-l", target.Location]));
			// The target is updated before the import, so the import runs on a current schema.
			Assert.Equal(0, await Program.Main(["update-database", "-l", target.Location]));
			Assert.Equal(0, await Program.Main(["import-products-kits", "-l", target.Location, "-f", file]));

			const string kits = """SELECT k."Id", k."Name", p."ProductId", p."WebServerRemoteAddress", p."WebServerIdentifier", p."DatabaseConfiguration" FROM "ProductsKits" k JOIN "ProductsKitsProducts" p ON p."ProductsKitId" = k."Id" """;
			var rows = target.Query(kits);
			// First the joined rows must match the source, then the single row is checked field by
			// field.
			Assert.Equal(source.Query(kits), rows);
			Assert.Equal([kit, "Комплект", product, "http://127.0.0.1:5000", "calculations-server", DBNull.Value], Assert.Single(rows));
		}
		finally
		{
			File.Delete(file);
		}
	}

	[Fact]
	public async Task CreateWithArchiveFillsTheNewDatabaseAndReadsTheServerSettings()
	{
		using var source = new Database();
		using var target = new Database();
		var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
		var settings = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		try
		{
			Assert.Equal(0, await Program.Main(["create-database", "-l", source.Location]));
			source.Query("""INSERT INTO "ProductsKits" VALUES ($1, 'Комплект')""", Guid.NewGuid());
			Assert.Equal(0, await Program.Main(["export-products-kits", "-l", source.Location, "-f", file]));

			File.WriteAllText(settings, $$"""{ "repository": { "location": "{{target.Location}}" } }""");
			// Only the -c settings file names the target, so create-database must read the
			// location from it and then load the archive.
			Assert.Equal(0, await Program.Main(["create-database", "-c", settings, "-a", file]));
			Assert.Equal(source.Query("""SELECT * FROM "ProductsKits" """), target.Query("""SELECT * FROM "ProductsKits" """));
		}
		finally
		{
			File.Delete(file);
			File.Delete(settings);
		}
	}

	[Theory]
	[InlineData("create-database")]
	[InlineData("update-database")]
	[InlineData("export-products-kits", "-f", "kits.xml")]
	public async Task WithoutLocationOrSettingsTheCommandFails(params string[] args) =>
		Assert.Equal(1, await Program.Main(args));

	[Fact]
	public async Task ImportOfAMissingFileFailsAndKeepsTheKits()
	{
		using var database = new Database();
		Assert.Equal(0, await Program.Main(["create-database", "-l", database.Location]));
		database.Query("""INSERT INTO "ProductsKits" VALUES ($1, 'Комплект')""", Guid.NewGuid());

		// The file name is new, so the file does not exist; the command returns 1 and the kit
		// inserted above must still be the only row.
		Assert.Equal(1, await Program.Main(["import-products-kits", "-l", database.Location, "-f", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml")]));
		Assert.Single(database.Query("""SELECT * FROM "ProductsKits" """));
	}
}
