/*
 * Newtonsoft converter that reads a WebContentType from its member name and writes it back with
 * ToString.
 */
namespace Com.Sage.AllaRix.Reusable.Converter
{
    using global::System;
    using Com.Sage.AllaRix.Reusable.Enums;
    using Newtonsoft.Json;

    public class StringToWebContentTypeConverter : JsonConverter
    {
        #region Public Methods

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            WebContentType parsedValue;
            // Any text that is not a member name under case-sensitive matching maps to
            // WebContentType.unknown instead of failing.
            if (!Enum.TryParse((string)reader.Value, out parsedValue))
            {
                // default:
                return WebContentType.unknown;
            }
            return parsedValue;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }

        #endregion Public Methods
    }
}
