/*
 * Converts Guid values to and from JSON strings, reading an empty or null string as Guid.Empty and
 * writing the hyphenated "D" form.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web.Server
{
	/// <summary> Преобразователь типа Guid для Json </summary>
	class GuidJsonConverter : JsonConverter<Guid>
	{
		/// <inheritdoc/>
		public override Guid Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			string guidString = reader.GetString();
			// Non-empty text that is not a valid Guid makes Guid.Parse throw a FormatException.
			return string.IsNullOrEmpty(guidString) ? Guid.Empty : Guid.Parse(guidString);
		}

		/// <inheritdoc/>
		public override void Write(Utf8JsonWriter writer, Guid value, JsonSerializerOptions options)
		{
			writer.WriteStringValue(value.ToString("D"));
		}
	}
}
