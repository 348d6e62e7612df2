/*
 * Maps the "metadata" name-value table, keyed by a name of up to 100 characters, and seeds one
 * "Version" row holding the current version string.
 */
using Welletec.Calculations.Web.Server.Extensions;
using Welletec.Calculations.Web.Server.Repositories.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Welletec.Calculations.Web.Server.Repositories.PostgreSQL;

internal class MetadataEntryConfiguration : IEntityTypeConfiguration<Metadata>
{
    public void Configure(EntityTypeBuilder<Metadata> builder)
    {
        builder
            .ToTable("metadata")
            .HasKey(me => me.Name);
        builder.Property(me => me.Name)
            .HasColumnName(nameof(Metadata.Name).ToLower())
            .IsRequired()
            .IsUnicode()
            .HasMaxLength(100);
        builder.Property(me => me.Value)
            .HasColumnName(nameof(Metadata.Value).ToLower())
            .IsRequired()
            .IsUnicode()
            .HasMaxLength(255);

        // This is seed data, so a change in Versions.Current shows up as a row update in the next
        // generated migration.
        builder.HasData(new Metadata { Name = "Version", Value = Versions.Current.ToString() });
    }
}
