/*
 * Maps the Metadata key/value table, keyed by Name, and seeds it with a single Version row.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Welletec.Calculations.Web.Server.Repositories.Entities;

namespace Welletec.Calculations.Web.Server.Repositories.MsSQL
{
	internal class MetadataEntryConfiguration: IEntityTypeConfiguration<Metadata>
	{
		public void Configure(EntityTypeBuilder<Metadata> builder)
		{
			_ = builder.ToTable("Metadata")
				.HasKey(me => me.Name);

			_ = builder.Property(me => me.Name)
				.IsRequired()
				.IsUnicode()
				.HasMaxLength(100);

			_ = builder.Property(me => me.Value)
				.IsRequired()
				.IsUnicode()
				.HasMaxLength(255);

			// The seed reads Versions.Current when the model is built, so changing that value
			// changes the seed data that the next migration writes.
			_ = builder.HasData(new Metadata { Name = "Version", Value = Versions.Current.ToString() });
		}
	}
}
