/*
 * Maps the Parameter entity onto the Parameters table. It sets which columns are required, their
 * SQL types and lengths, the client-generated sequential GUID keys and the named foreign key to
 * Calculations.
 */
using Welletec.Calculations.Web.Server.Repositories.Entities;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Welletec.Calculations.Web.Server.Repositories.MsSQL
{
    internal class ParameterConfiguration: IEntityTypeConfiguration<Parameter>
	{
		public void Configure(EntityTypeBuilder<Parameter> builder)
		{
			_ = builder.ToTable("Parameters")
				.HasKey(param => param.Id);

			_ = builder.Property(param => param.Id)
					.HasColumnType("uniqueidentifier")
					.IsRequired()
					.HasValueGenerator<SequentialGuidValueGenerator>();

			_ = builder.Property(param => param.CalculationId)
				.HasColumnType("uniqueidentifier")
				.IsRequired();

			_ = builder.Property(param => param.Name)
				.IsRequired()
				.IsUnicode()
				.HasMaxLength(100);

			_ = builder.Property(param => param.Description)
				.IsUnicode()
				.HasMaxLength(255);

			_ = builder.Property(param => param.Designation)
				.IsRequired()
				.IsUnicode(false)
				.HasMaxLength(15);

			_ = builder.Property(param => param.ValueType)
				.HasColumnType("tinyint")
				.IsRequired();

			_ = builder.Property(param => param.ValueSourceType)
				.HasColumnType("tinyint")
				.IsRequired();

			_ = builder.Property(param => param.ValueSource)
				.IsRequired()
				.IsUnicode();

			_ = builder.Property(param => param.IsVisible)
				.HasColumnType("bit")
				.IsRequired();
			
			_ = builder.Property(param => param.OrderStep)
				.IsRequired();
			
			_ = builder.HasOne(param => param.Calculation)
				.WithMany(calc => calc.Parameters)
				.HasForeignKey(param => param.CalculationId)
				.HasConstraintName("FK_Parameters_Calculations");
		}
	}
}
