/*
 * Maps the Table entity to the Tables table with a sequential GUID key, a required name, required
 * Unicode content of unlimited length and an optional MUnitId code. No relationships are declared
 * here.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using Welletec.Calculations.Web.Server.Repositories.Entities;

namespace Welletec.Calculations.Web.Server.Repositories.MsSQL
{
	internal class TableConfiguration: IEntityTypeConfiguration<Table>
    {
        public void Configure(EntityTypeBuilder<Table> builder)
        {
            _ = builder.ToTable("Tables")
                .HasKey(table => table.Id);

            _ = builder.Property(table => table.Id)
                .HasColumnType("uniqueidentifier")
                .IsRequired()
                .HasValueGenerator<SequentialGuidValueGenerator>();

            _ = builder.Property(table => table.Name)
                .IsRequired()
                .IsUnicode()
                .HasMaxLength(100);

            _ = builder.Property(table => table.Content)
                .IsRequired()
                .IsUnicode();

            _ = builder.Property(table => table.MUnitId)
                .IsUnicode(false)
                .HasMaxLength(33)
                .IsFixedLength();
        }
    }
}
