/*
 * Maps the calculation entity onto the PostgreSQL "calculations" table using EF Core's fluent API.
 * Each column name is the property name lowercased, so ParentId becomes "parentid". Calculations
 * form a tree through an optional self reference, and each calculation owns parameter and
 * requirement rows that point back to it by CalculationId.
 */
using System;
using Welletec.Calculations.Web.Server.Extensions;
using Welletec.Calculations.Web.Server.Repositories.Entities;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.ValueGeneration;

namespace Welletec.Calculations.Web.Server.Repositories.PostgreSQL;

internal class CalculationConfiguration : IEntityTypeConfiguration<Calculation>
{
    public void Configure(EntityTypeBuilder<Calculation> builder)
    {
        builder
            .ToTable("calculations")
            .HasKey(calc => calc.Id);
        // EF generates ids on the client when an entity is added, not in the database, so a new
        // calculation has its key before SaveChanges.
        builder
            .Property(calc => calc.Id)
            .HasColumnName(nameof(Calculation.Id).ToLower())
            .HasColumnType("uuid")
            .IsRequired()
            .HasValueGenerator<SequentialGuidValueGenerator>();
        builder
            .Property(calc => calc.ParentId)
            .HasColumnName(nameof(Calculation.ParentId).ToLower())
            .HasColumnType("uuid");
        builder
            .Property(calc => calc.Name)
            .HasColumnName(nameof(Calculation.Name).ToLower())
            .IsRequired()
            .IsUnicode()
            .HasMaxLength(100);
        builder
            .Property(calc => calc.Description)
            .HasColumnName(nameof(Calculation.Description).ToLower())
            .IsUnicode()
            .HasMaxLength(255);
        // Slide is stored as raw bytes in a bytea column, with no length limit set here.
        builder
            .Property(calc => calc.Slide)
            .HasColumnName(nameof(Calculation.Slide).ToLower())
            .HasColumnType("bytea");
        // ValueGeneratedNever makes EF always write the property's value on insert, so the
        // database default of false only applies to rows inserted outside EF.
        builder
            .Property(calc => calc.IsFinal)
            .HasColumnName(nameof(Calculation.IsFinal).ToLower())
            .HasColumnType("boolean")
            .HasDefaultValue(false)
            .IsRequired()
            .ValueGeneratedNever();
        // A null ParentId marks a root calculation, and the constraint name is lowercased to
        // "fk_calculations_calculations".
        builder
            .HasOne(calc => calc.Parent)
            .WithMany(calc => calc.Children)
            .HasForeignKey(x => x.ParentId)
            .HasConstraintName("FK_Calculations_Calculations".ToLower())
            .IsRequired(false);
        builder
            .HasMany(calc => calc.Parameters)
            .WithOne(param => param.Calculation)
            .HasForeignKey(param => param.CalculationId);
        // The requirement side configures this same relationship and gives it a constraint name,
        // so any change here must match that configuration.
        builder
            .HasMany(calc => calc.Requirements)
            .WithOne(req => req.Calculation)
            .HasForeignKey(req => req.CalculationId);
    }
}
