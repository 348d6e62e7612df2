/*
 * An EF Core context for SQL Server. It takes the provider from the stored connection string and
 * builds the model from five entity configurations under one collation.
 */
using Microsoft.EntityFrameworkCore;

namespace Welletec.Calculations.Web.Server.Repositories.MsSQL
{
    internal class Repository: Repositories.Repository
    {
        public Repository(string connectionString)
            : base(connectionString)
        { }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Options the caller has already set are kept; the stored connection string is used
            // only when none were given.
            if (!optionsBuilder.IsConfigured)
            {
                _ = optionsBuilder.UseSqlServer(ConnectionString);
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Sets a case-insensitive, accent-sensitive default collation for the database's text
            // columns.
            _ = modelBuilder.UseCollation("Cyrillic_General_CI_AS");

            _ = modelBuilder.ApplyConfiguration(new MetadataEntryConfiguration());
            _ = modelBuilder.ApplyConfiguration(new CalculationConfiguration());
            _ = modelBuilder.ApplyConfiguration(new ParameterConfiguration());
            _ = modelBuilder.ApplyConfiguration(new RequirementConfiguration());
            // Any new entity mapping must be registered here, or the model will not include it.
            _ = modelBuilder.ApplyConfiguration(new TableConfiguration());
        }
    }
}
