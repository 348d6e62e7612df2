/*
 * Npgsql-backed repository context. It connects with the connection string given at construction
 * and maps the entities with this provider's lower-case configurations.
 */
using Microsoft.EntityFrameworkCore;

namespace Welletec.Calculations.Web.Server.Repositories.PostgreSQL;

internal class Repository : Repositories.Repository
{
	public Repository(string connectionString)
		: base(connectionString)
	{ }

	protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
	{
		// The guard keeps any options already set on the builder instead of replacing them with
		// the stored connection string.
		if (!optionsBuilder.IsConfigured)
		{
			_ = optionsBuilder.UseNpgsql(ConnectionString);
		}
	}

	/// <summary>
	/// Metadata is mapped together with the data tables, so GetVersion can read the version row
	/// through this context.
	/// </summary>
	protected override void OnModelCreating(ModelBuilder modelBuilder)
	{
		_ = modelBuilder.ApplyConfiguration(new MetadataEntryConfiguration());
		_ = modelBuilder.ApplyConfiguration(new CalculationConfiguration());
		_ = modelBuilder.ApplyConfiguration(new ParameterConfiguration());
		_ = modelBuilder.ApplyConfiguration(new RequirementConfiguration());
		_ = modelBuilder.ApplyConfiguration(new TableConfiguration());
	}
}
