/*
 * Describes a property value source whose value comes from evaluating an expression, together with
 * the unit of the result. The constructor sets the Type discriminator. Explicit record members
 * over the expression and unit fields define equality, hashing, text output and copying, and each
 * of them chains to the base before handling Expression and then MeasurementsUnitId. A field added
 * later has to be handled in all four places to keep equality and hashing consistent.
 */
using System.Text;
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web
{
    /// <summary>
    /// Выражение (источник значений свойства)
    /// </summary>
    public record ExpressionValueSourceDto : ValueSourceDto
    {
        /// <summary>
        /// Стандартный конструктор
        /// </summary>
        public ExpressionValueSourceDto()
        {
            // Stamps the expression kind on Type, so deserialized instances created through this
            // constructor get it as well.
            Type = ValueSourceType.Expression;
        }

        /// <summary>
        /// Служебное свойство, определяющее равенство записей
        /// </summary>
        protected override Type EqualityContract => typeof(ExpressionValueSourceDto);

        /// <summary>
        /// Starts as an empty string rather than null. A null assigned later is still accepted by
        /// the comparers below.
        /// </summary>
        private string expression = string.Empty;
        /// <summary>
        /// Выражение
        /// </summary>
        [JsonPropertyName("expression")]
        public string Expression { get => expression; set => expression = value; }

        private string measurementsUnitId = string.Empty;
        /// <summary>
        /// ИД единицы измерений значения, полученного при расчете выражения
        /// </summary>
        [JsonPropertyName("measurementsUnitId")]
        public string MeasurementsUnitId { get => measurementsUnitId; set => measurementsUnitId = value; }

        /// <inheritdoc/>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("ExpressionValueSourceDto");
            stringBuilder.Append(" { ");
            // PrintMembers here always returns true, so the closing brace is preceded by a space:
            // "ExpressionValueSourceDto { ..., Expression = a+b, MeasurementsUnitId = m }".
            if (PrintMembers(stringBuilder))
            {
                stringBuilder.Append(' ');
            }
            stringBuilder.Append('}');
            return stringBuilder.ToString();
        }

        /// <inheritdoc/>
        protected override bool PrintMembers(StringBuilder builder)
        {
            // A separator is needed only if the base wrote something.
            if (base.PrintMembers(builder))
            {
                builder.Append(", ");
            }
            builder.Append("Expression = ");
            builder.Append(Expression);
            builder.Append(", MeasurementsUnitId = ");
            builder.Append(MeasurementsUnitId);
            return true;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Same fold as the other sources: for base hash h, it computes (h * -1521134295 +
            // hash(expression)) * -1521134295 + hash(unit), in wrapping arithmetic.
            return (((base.GetHashCode() * -1521134295) + EqualityComparer<string>.Default.GetHashCode(expression)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(measurementsUnitId));
        }

        /// <inheritdoc/>
        public virtual bool Equals(ExpressionValueSourceDto? other)
        {
            // Two expressions that differ only in case or whitespace are unequal, because the
            // default string comparer is ordinal. The base check guards the reads of other's
            // fields.
            return (object)this == other || (base.Equals(other) && EqualityComparer<string>.Default.Equals(expression, other.expression) && EqualityComparer<string>.Default.Equals(measurementsUnitId, other.measurementsUnitId));
        }

        /// <inheritdoc/>
        protected ExpressionValueSourceDto(ExpressionValueSourceDto original) : base(original)
        {
            // Strings are immutable, so sharing the references with the original is enough for a
            // with-expression copy.
            expression = original.expression;
            measurementsUnitId = original.measurementsUnitId;
        }
    }
}
