/*
 * Newtonsoft converter between German-formatted number strings and double.
 */
namespace Com.Sage.AllaRix.Reusable.Converter
{
    using global::System;
    using System.Globalization;
    using Newtonsoft.Json;

    public class StringToNumberConverter : JsonConverter
    {
        #region Public Methods

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            CultureInfo cultureInfo = new CultureInfo("de");
            cultureInfo.NumberFormat.CurrencyDecimalSeparator = (",");
            double value;
            // Parses with German separators, so "1.234,5" reads as 1234.5. Text that does not
            // parse, null included, yields a null double instead of an error.
            if (!double.TryParse((string)reader.Value,NumberStyles.Number,cultureInfo,out value))
            {
                return (double?)null;
            }
            return value;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value != null && value is double)
            {
                double valueNumeric = (double)value;
                // Written back in the de-DE format, so 2.5 becomes "2,5"; a value that is not a
                // double writes an empty string.
                writer.WriteValue(valueNumeric.ToString(CultureInfo.CreateSpecificCulture("de-DE")));
                return;
            }
            writer.WriteValue("");
        }

        #endregion Public Methods
    }
}
