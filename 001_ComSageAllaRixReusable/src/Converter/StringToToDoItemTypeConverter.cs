namespace Com.Sage.AllaRix.Reusable.Converter
{
    using System;
    using Newtonsoft.Json;
    using Com.Sage.AllaRix.Reusable.BusinessObjects;

    public class StringToToDoItemTypeConverter : JsonConverter
    {
        #region Public Methods

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            ToDoItemType parsedValue;
            // Matching is case-sensitive, and Enum.TryParse also accepts numeric strings. Any
            // other text throws ArgumentException that names the raw value.
            if (!Enum.TryParse((string)reader.Value, out parsedValue))
            {
                throw new ArgumentException(String.Format("cannont convert from >{0}< to ToDoItemType", reader.Value));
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
