/*
 * Reads a value source whose concrete record is chosen by its numeric "type" field, and writes one
 * using its runtime type. Read buffers the whole object, looks at "type", then deserializes the
 * raw JSON again as the matching record with the same options. JsonConverter<T> by default matches
 * only the exact base type, so the nested calls for the derived records do not re-enter this
 * converter.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web.Converters;

public class ParameterValueSourceDtoJsonConverter : JsonConverter<ValueSourceDto>
{
    public override ValueSourceDto? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }
        // ParseValue consumes the whole object and leaves the reader on its closing token, which
        // is where Read must stop.
        using (JsonDocument document = JsonDocument.ParseValue(ref reader))
        {
            JsonElement jsonObject = document.RootElement;
            if (!jsonObject.TryGetProperty("type", out var typeProperty))
            {
                throw new JsonException("Не найдено поле type, содержащее тип значения параметра.");
            }

            // GetInt32 throws if "type" is a string or a non-integer. An undefined number still
            // casts without error and then reaches the default arm.
            var type = (ValueSourceType)typeProperty.GetInt32();
            var json = jsonObject.GetRawText();

            return type switch
            {
                ValueSourceType.Guide => JsonSerializer.Deserialize<FromGuideValueSourceDto>(json, options),
                ValueSourceType.User => JsonSerializer.Deserialize<UserValueSourceDto>(json, options),
                ValueSourceType.Table => JsonSerializer.Deserialize<FromTableValueSourceDto>(json, options),
                ValueSourceType.Expression => JsonSerializer.Deserialize<CalculableValueSourceDto>(json, options),
                _ => throw new JsonException("Тип источника значения параметра не поддерживается."),
            };
        }
    }

    public override void Write(Utf8JsonWriter writer, ValueSourceDto value, JsonSerializerOptions options)
    {
        // Passing the runtime type writes derived members such as formula or reference, which
        // serializing as the base type would omit.
        JsonSerializer.Serialize(writer, value, value.GetType(), options);
    }
}
