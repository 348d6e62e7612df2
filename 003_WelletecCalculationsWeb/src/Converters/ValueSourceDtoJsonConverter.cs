/*
 * Reads a polymorphic ValueSourceDto by finding the integer "type" property and then deserializing
 * the same object again as the matching derived DTO. Read buffers the object in a JsonDocument,
 * keeps its raw text, and switches on the number using the ValueSourceType values. Write
 * serializes the object as its runtime type.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Welletec.Calculations.Web.Converters
{
    public class ValueSourceDtoJsonConverter : JsonConverter<ValueSourceDto>
    {
        public override ValueSourceDto Read(
            ref Utf8JsonReader reader,
            Type typeToConvert,
            JsonSerializerOptions options)
        {
            // The reader must be on the object's opening brace, so arrays and primitive values are
            // rejected.
            if (reader.TokenType != JsonTokenType.StartObject)
                throw new JsonException();

            ValueSourceDto result;

            int type;
            string text;
            // ParseValue consumes the whole object and moves the reader past it, as Read must.
            // Type and raw text are copied out before the document is disposed.
            using (var doc = JsonDocument.ParseValue(ref reader))
            {
                var root = doc.RootElement;
                if (!root.TryGetProperty("type", out var typeElement))
                    throw new JsonException("Не найдено поле type, содержащее тип значения параметра.");

                // GetInt32 throws if type is not a number that fits in an int, for example the
                // string "5".
                type = typeElement.GetInt32();

                text = root.GetRawText();
            }

            switch (type)
            {
                case (int)ValueSourceType.Guide:
                    result = JsonSerializer.Deserialize<GuideValueSourceDto>(text, options);
                    break;
                case (int)ValueSourceType.User:
                    result = JsonSerializer.Deserialize<UserValueSourceDto>(text, options);
                    break;
                case (int)ValueSourceType.Table:
                    result = JsonSerializer.Deserialize<TableValueSourceDto>(text, options);
                    break;
                case (int)ValueSourceType.Expression:
                    result = JsonSerializer.Deserialize<ExpressionValueSourceDto>(text, options);
                    break;
                case (int)ValueSourceType.Calculation:
                    result = JsonSerializer.Deserialize<CalculationValueSourceDto>(text, options);
                    break;
                case (int)ValueSourceType.CalculationsSet:
                    result = JsonSerializer.Deserialize<CalculationsSetValueSourceDto>(text, options);
                    break;
                // Any other number, for example 0 or 7, fails here.
                default:
                    throw new JsonException("Тип источника значения параметра не поддерживается.");
            }


            return result;
        }
        public override void Write(
            Utf8JsonWriter writer,
            ValueSourceDto value,
            JsonSerializerOptions options)
        {
            // Casting to object makes the serializer use the derived runtime type, which this
            // converter for the exact ValueSourceDto type does not match.
            JsonSerializer.Serialize(writer, (object)value, options);
        }
    }
}
