/*
 * Newtonsoft converter that reads yes/no or true/false strings, or native booleans, as bool, and
 * writes them back as JSON booleans.
 */
namespace Com.Sage.AllaRix.Reusable.Converter
{
    using global::System;
    using Newtonsoft.Json;

    public class StringToBoolConverter : JsonConverter
    {
        #region Public Methods

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(bool) || objectType == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Case and surrounding spaces are ignored, so " Yes " reads as true; any other text
            // throws ArgumentException instead of falling back to a default.
            if (reader.Value.GetType() == typeof(string))
            {
                string boolText = ((string)reader.Value).Trim().ToLower();
                bool result;
                if (boolText == "yes" || boolText == "true")
                {
                    result = true;
                }
                else if (boolText == "no" || boolText == "false")
                {
                    result = false;
                }
                else
                {
                    throw new ArgumentException(string.Format("cannont convert from >{0}< to true or false", boolText));
                }
                return result;
            }
            else
            {
                // A non-string token, such as a JSON boolean, is cast straight to bool.
                return (bool)reader.Value;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            bool convertedBool;
            // Unlike reading, writing accepts only "yes" and "no" as strings, so the string "true"
            // throws; a bool value is written as it is.
            if (value.GetType() == typeof(string))
            {
                string boolText = (string)value;
                if (boolText.Trim().ToLower() == "yes")
                {
                    convertedBool = true;
                }
                else if (boolText.Trim().ToLower() == "no")
                {
                    convertedBool = false;
                }
                else
                {
                    throw new ArgumentException(string.Format("cannont convert from >{0}< to true or false", boolText));
                }
            }
            else
            {
                convertedBool = (bool)value;
            }

            writer.WriteValue(convertedBool);
        }

        #endregion Public Methods
    }
}
