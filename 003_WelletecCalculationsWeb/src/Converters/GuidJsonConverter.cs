/*
 * Converts Guid values to and from JSON strings; the empty Guid is written as an empty string, and
 * empty, null or unparseable text is read back as Guid.Empty.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web.Converters
{
    public class GuidJsonConverter : JsonConverter<Guid>
    {
        public override void Write(
           Utf8JsonWriter writer,
           Guid guid,
           JsonSerializerOptions options) 
        {
            if (guid == Guid.Empty)
            {
                writer.WriteStringValue(String.Empty);
                return;
            }

            // The "D" format writes 32 hex digits in hyphenated groups, without braces.
            writer.WriteStringValue(guid.ToString("D"));
        }

        public override Guid Read(
            ref Utf8JsonReader reader, 
            Type typeToConvert, 
            JsonSerializerOptions options) 
        {
            // A JSON null gives null here, and the next check turns that into Guid.Empty.
            var guidText = reader.GetString();

            if (String.IsNullOrEmpty(guidText))
                return Guid.Empty;

            // Malformed text does not throw; it comes back as Guid.Empty, the same result as empty
            // input.
            return Guid.TryParse(guidText, out var guid) ? guid : Guid.Empty;
        }   
    }
}
