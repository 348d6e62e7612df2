/*
 * Describes a property value source that takes its value from a computed parameter of a
 * calculation object, and is serialized to JSON under camel-case names. The parameterless
 * constructor stamps the Type discriminator. The record's equality, hashing, printing and copying
 * are written out as explicit members over the three backing fields. Equals, GetHashCode and
 * PrintMembers each handle the base first and then CalculationId, ParameterId and
 * MeasurementsUnitId in that order, so a new field must be added to all of them and to the copy
 * constructor.
 */
using System.Text;
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web
{
    /// <summary>
    /// Расчет (источник значений свойства)
    /// </summary>
    public record CalculationValueSourceDto : ValueSourceDto
    {
        public CalculationValueSourceDto()
        {
            // Fixes the base Type to the calculation kind, so every instance built through this
            // constructor carries it, including ones created by JSON deserialization.
            Type = ValueSourceType.Calculation;
        }

        /// <summary>
        /// Служебное свойство, определяющее равенство записей
        /// </summary>
        protected override Type EqualityContract => typeof(CalculationValueSourceDto);

        /// <summary>
        /// The backing fields start as Guid.Empty and an empty string, so a freshly built source
        /// has no null members.
        /// </summary>
        private Guid calculationId = Guid.Empty;
        /// <summary>
        /// ИД вычисляемого объекта
        /// </summary>
        [JsonPropertyName("calculationId")]
        public Guid CalculationId { get => calculationId; set => calculationId = value; }

        private Guid parameterId = Guid.Empty;
        /// <summary>
        /// ИД вычисляемого параметра
        /// </summary>
        [JsonPropertyName("parameterId")]
        public Guid ParameterId { get => parameterId; set => parameterId = value; }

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
            stringBuilder.Append("CalculationValueSourceDto");
            stringBuilder.Append(" { ");
            // PrintMembers here always returns true, so the text ends with a space before the
            // closing brace, as in "CalculationValueSourceDto { ..., MeasurementsUnitId = kg }".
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
            // The comma separator is written only when the base has printed members of its own.
            if (base.PrintMembers(builder))
            {
                builder.Append(", ");
            }
            builder.Append("CalculationId = ");
            builder.Append(CalculationId.ToString());
            builder.Append(", ParameterId = ");
            builder.Append(ParameterId.ToString());
            builder.Append(", MeasurementsUnitId = ");
            builder.Append(MeasurementsUnitId);
            return true;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Folds the hashes left to right with multiplier -1521134295, wrapping on overflow.
            // With base hash 1 and CalculationId hash 2, the first step gives 1 * -1521134295 + 2
            // = -1521134293, which is then multiplied again before adding ParameterId and
            // MeasurementsUnitId.
            return (((base.GetHashCode() * -1521134295) + EqualityComparer<Guid>.Default.GetHashCode(calculationId)) * -1521134295 + EqualityComparer<Guid>.Default.GetHashCode(parameterId)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(measurementsUnitId);
        }

        /// <inheritdoc/>
        public virtual bool Equals(CalculationValueSourceDto? other)
        {
            // Returns true at once on reference identity. Otherwise the base check must pass
            // before other's fields are read, and the unit id string is compared ordinally and
            // case-sensitively.
            return (object)this == other || (base.Equals(other) && EqualityComparer<Guid>.Default.Equals(calculationId, other.calculationId) && EqualityComparer<Guid>.Default.Equals(parameterId, other.parameterId) && EqualityComparer<string>.Default.Equals(measurementsUnitId, other.measurementsUnitId));
        }

        /// <inheritdoc/>
        protected CalculationValueSourceDto(CalculationValueSourceDto original) : base(original)
        {
            // Backs with-expressions: the base state is copied first, then the three fields are
            // copied as they are.
            calculationId = original.calculationId;
            parameterId = original.parameterId;
            measurementsUnitId = original.measurementsUnitId;
        }
    }
}
