/*
 * Maps Table entities to the lower-case "tables" table and its lower-case columns for PostgreSQL.
 */
using Welletec.Calculations.Web.Server.Repositories.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.ValueGeneration;

namespace Welletec.Calculations.Web.Server.Repositories.PostgreSQL;

/// <summary>
/// Maps calculation tables to the "tables" table, lower-case names as for the other PostgreSQL tables.
/// </summary>
internal class TableConfiguration : IEntityTypeConfiguration<Table>
{
    public void Configure(EntityTypeBuilder<Table> builder)
    {
        builder
            .ToTable("tables")
            .HasKey(table => table.Id);
        // The generator only fills Id when it is Guid.Empty at Add time. Rows added with their own
        // Id, such as archive imports, keep it.
        builder
            .Property(table => table.Id)
            .HasColumnName(nameof(Table.Id).ToLower())
            .HasColumnType("uuid")
            .IsRequired()
            .HasValueGenerator<SequentialGuidValueGenerator>();
        // The 100-character limit is enforced by the database column, so a longer Name fails when
        // changes are saved.
        builder
            .Property(table => table.Name)
            .HasColumnName(nameof(Table.Name).ToLower())
            .IsRequired()
            .IsUnicode()
            .HasMaxLength(100);
        // Content has no length limit. Null is rejected, but the entity already defaults it to an
        // empty string.
        builder
            .Property(table => table.Content)
            .HasColumnName(nameof(Table.Content).ToLower())
            .IsRequired()
            .IsUnicode();
        // MUnitId is optional and stored as character(33). PostgreSQL pads shorter values with
        // spaces and returns them padded, and rejects longer ones unless the excess is spaces.
        builder
            .Property(table => table.MUnitId)
            .HasColumnName(nameof(Table.MUnitId).ToLower())
            .IsUnicode(false)
            .HasMaxLength(33)
            .IsFixedLength();
    }
}
