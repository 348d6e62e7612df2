/*
 * Maps the Requirement entity to the Requirements table. It defines a sequential GUID key, a
 * required owning calculation, a required name, an optional value and the named foreign key to
 * Calculations.
 */
using Welletec.Calculations.Web.Server.Repositories.Entities;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Welletec.Calculations.Web.Server.Repositories.MsSQL
{
	internal class RequirementConfiguration: IEntityTypeConfiguration<Requirement>
	{
        public void Configure(EntityTypeBuilder<Requirement> builder)
        {
            _ = builder.ToTable("Requirements")
                .HasKey(req => req.Id);

            _ = builder.Property(req => req.Id)
                .HasColumnType("uniqueidentifier")
                .IsRequired()
                .HasValueGenerator<SequentialGuidValueGenerator>();

            _ = builder.Property(req => req.CalculationId)
                .IsRequired()
                .HasColumnType("uniqueidentifier");

            _ = builder.Property(req => req.Name)
                .IsRequired()
                .IsUnicode()
                .HasMaxLength(100);

            // Value is not marked required, so it may be null; otherwise it holds up to 255
            // Unicode characters.
            _ = builder.Property(req => req.Value)
                .IsUnicode()
                .HasMaxLength(255);

            _ = builder.HasOne(req => req.Calculation)
                .WithMany(calc => calc.Requirements)
                .HasForeignKey(req => req.CalculationId)
                .HasConstraintName("FK_Requirements_Calculations");
        }
    }
}
