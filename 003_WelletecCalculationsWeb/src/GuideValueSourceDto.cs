/*
 * Describes a property value source that reads an attribute, named by Name, from a linked
 * reference guide identified by Reference. The constructor sets the Type discriminator. Explicit
 * record members for equality, hashing, printing and copying each start with the base and then
 * cover Reference and then Name. Keep that order and field set identical across the members
 * whenever either field changes.
 */
using System.Text;
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web
{
    /// <summary>
    /// Справочник (источник значений свойства)
    /// </summary>
    public record GuideValueSourceDto : ValueSourceDto
    {
        public GuideValueSourceDto()
        {
            // Marks the instance as the guide kind before any JSON values are applied by a
            // deserializer.
            Type = ValueSourceType.Guide;
        }

        /// <summary>
        /// Служебное свойство, определяющее равенство записей
        /// </summary>
        protected override Type EqualityContract => typeof(GuideValueSourceDto);

        /// <summary>
        /// Both fields default to empty strings so that unset values print and hash without null
        /// checks.
        /// </summary>
        private string reference = string.Empty;
        /// <summary>
        /// Привязанный справочник
        /// </summary>
        [JsonPropertyName("reference")]
        public string Reference { get => reference; set => reference = value; }

        private string name = string.Empty;
        /// <summary>
        /// Имя атрибута справочника, из которого берется значение
        /// </summary>
        [JsonPropertyName("name")]
        public string Name { get => name; set => name = value; }

        /// <inheritdoc/>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("GuideValueSourceDto");
            stringBuilder.Append(" { ");
            // Because PrintMembers always returns true, the result has the form
            // "GuideValueSourceDto { ..., Reference = r, Name = n }".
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
            // Adds ", " only after base output, so the text never starts with a stray comma.
            if (base.PrintMembers(builder))
            {
                builder.Append(", ");
            }
            builder.Append("Reference = ");
            builder.Append(Reference);
            builder.Append(", Name = ");
            builder.Append(Name);
            return true;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Each step multiplies the running hash by -1521134295 and adds the next field's hash.
            // For example, a base hash of 1 followed by a Reference hash of 2 gives -1521134293
            // before Name is mixed in.
            return (((base.GetHashCode() * -1521134295) + EqualityComparer<string>.Default.GetHashCode(reference)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(name));
        }

        /// <inheritdoc/>
        public virtual bool Equals(GuideValueSourceDto? other)
        {
            // Reference and Name must both match exactly, case-sensitively, and only after the
            // base comparison succeeds.
            return (object)this == other || (base.Equals(other) && EqualityComparer<string>.Default.Equals(reference, other.reference) && EqualityComparer<string>.Default.Equals(name, other.name));
        }

        /// <inheritdoc/>
        protected GuideValueSourceDto(GuideValueSourceDto original) : base(original)
        {
            // Runs after the base copy in a with-expression, so the clone keeps the same
            // discriminator and guide binding.
            reference = original.reference;
            name = original.name;
        }
    }
}
