/*
 * Maps the Calculation entity onto a SQL Server table, covering its column types and lengths and
 * its client-generated keys. It also sets up a parent/child tree of calculations and the
 * one-to-many links to parameters and requirements.
 */
using Welletec.Calculations.Web.Server.Repositories.Entities;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Welletec.Calculations.Web.Server.Repositories.MsSQL
{
	internal class CalculationConfiguration: IEntityTypeConfiguration<Calculation>
	{
		public void Configure(EntityTypeBuilder<Calculation> builder)
		{
			// Declaring the trigger tells EF Core not to use the OUTPUT clause when saving,
			// because SQL Server rejects that clause on tables with triggers.
			_ = builder.ToTable("Calculations", table => table.HasTrigger("DELETE_Calculation"))
				.HasKey(calc => calc.Id);

			_ = builder.Property(calc => calc.Id)
				.HasColumnType("uniqueidentifier")
				.IsRequired()
				.HasValueGenerator<SequentialGuidValueGenerator>();

			_ = builder.Property(calc => calc.ParentId).HasColumnType("uniqueidentifier");

			_ = builder.Property(calc => calc.Name)
				.IsRequired()
				.IsUnicode()
				.HasMaxLength(100);

			_ = builder.Property(calc => calc.Description)
				.IsUnicode()
				.HasMaxLength(255);

			_ = builder.Property(calc => calc.Slide)
				.HasColumnType("varbinary(max)");

			_ = builder.Property(calc => calc.IsFinal)
				.HasColumnType("bit")
				.IsRequired()
				.HasDefaultValue(false)
				.ValueGeneratedNever();

			_ = builder.HasOne(calc => calc.Parent)
				.WithMany(calc => calc.Children)
				.HasForeignKey(x => x.ParentId)
				.IsRequired(false)
				.OnDelete(DeleteBehavior.NoAction)
				.HasConstraintName("FK_Calculations_Calculations");

			_ = builder.HasMany(calc => calc.Parameters)
				.WithOne(param => param.Calculation)
				.HasForeignKey(param => param.CalculationId);

			_ = builder.HasMany(calc => calc.Requirements)
				.WithOne(req => req.Calculation)
				.HasForeignKey(req => req.CalculationId);
		}
	}
}
