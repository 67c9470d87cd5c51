/*
 * Newtonsoft converter between a "start - end" string and a two-element DateTime array.
 */
namespace Com.Sage.AllaRix.Reusable.Converter
{
    using System;
    using System.Globalization;
    using Com.Sage.AllaRix.Reusable.BusinessObjects;
    using Newtonsoft.Json;

    public class StringToDateTimeArrayConverter : JsonConverter
    {
        #region Public Methods

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string dateRange = (string)reader.Value;
            // Null or empty text gives null. The text must also split on " - " into exactly two
            // parts, so a range containing an extra separator gives null too.
            if (dateRange?.Length > 0)
            {
                string[] dates = dateRange.Split(new string[] { " - " }, StringSplitOptions.None);
                if (dates != null && dates.Length == 2)
                {
                    DateTime[] dateRangeObject = new DateTime[2];
                    for (var i = 0; i < 2; i++)
                    {
                        DateTime parsedDate;
                        if (DateTime.TryParseExact(dates[i], ToDoItemFactory.dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDate))
                        {
                            dateRangeObject[i] = parsedDate;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    return dateRangeObject;
                }
            }
            return null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value != null)
            {
                DateTime[] dateRange = value as DateTime[];
                if (dateRange != null && dateRange.Length == 2)
                {
                    // Writes both dates in the fixed day-month-year pattern joined by " - ";
                    // anything other than a two-element array is written as an empty string.
                    writer.WriteValue(dateRange[0].ToString(DateWithoutDateFormatShow) + " - " + dateRange[1].ToString(DateWithoutDateFormatShow));
                    return;
                }
            }
            writer.WriteValue("");
        }
        #endregion Public Methods

        #region Private Fields

        private const string DateWithoutDateFormatShow = "dd-MM-yyyy HH:mm:ss";

        #endregion Private Fields
    }
}
