/*
 * Maps requirements onto the "requirements" table as name-value pairs, each tied to exactly one
 * calculation, with lowercased property names as column names. Ids are sequential GUIDs that EF
 * generates on the client.
 */
using Welletec.Calculations.Web.Server.Extensions;
using Welletec.Calculations.Web.Server.Repositories.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.ValueGeneration;

namespace Welletec.Calculations.Web.Server.Repositories.PostgreSQL;

internal class RequirementConfiguration : IEntityTypeConfiguration<Requirement>
{
    public void Configure(EntityTypeBuilder<Requirement> builder)
    {
        builder
            .ToTable("requirements")
            .HasKey(req => req.Id);
        builder
            .Property(req => req.Id)
            .HasColumnName(nameof(Requirement.Id).ToLower())
            .HasColumnType("uuid")
            .IsRequired()
            .HasValueGenerator<SequentialGuidValueGenerator>();
        // The foreign key is required and no delete behavior is set, so EF's convention for
        // required relationships cascades the deletion of a calculation to its requirements.
        builder
            .Property(req => req.CalculationId)
            .HasColumnName(nameof(Requirement.CalculationId).ToLower())
            .HasColumnType("uuid")
            .IsRequired();
        builder
            .Property(req => req.Name)
            .HasColumnName(nameof(Requirement.Name).ToLower())
            .IsUnicode()
            .HasMaxLength(100)
            .IsRequired();
        // Unlike Name, Value is optional, and it holds up to 255 characters.
        builder
            .Property(req => req.Value)
            .HasColumnName(nameof(Requirement.Value).ToLower())
            .IsUnicode()
            .HasMaxLength(255);
        // Mirrors the relationship declared in CalculationConfiguration and adds the constraint
        // name "fk_requirements_calculations".
        builder
            .HasOne(req => req.Calculation)
            .WithMany(calc => calc.Requirements)
            .HasForeignKey(req => req.CalculationId)
            .HasConstraintName("FK_Requirements_Calculations".ToLower());
    }
}
