/*
 * Two presets for Newtonsoft settings: the internal one applies the common camelCase, UTC and
 * string-enum rules and also drops default values, while the external one only turns on
 * indentation and null omission.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Com.Sage.AllaRix.Reusable.HttpServiceClient
{
    public static class JsonSerializerSettingsExtensions
    {
        public static JsonSerializerSettings InitializeForInternalSerialization(this JsonSerializerSettings settings)
        {
            InitializeCommonSettings(settings);
            settings.DefaultValueHandling = DefaultValueHandling.Ignore;
            return settings;
        }

        public static JsonSerializerSettings InitializeForExternalSerialization(this JsonSerializerSettings settings)
        {
            // ContractResolver, date handling and enum converters stay as the settings object
            // already had them.
            settings.Formatting = Formatting.Indented;
            settings.NullValueHandling = NullValueHandling.Ignore;
            return settings;
        }

        private static void InitializeCommonSettings(JsonSerializerSettings settings)
        {
            settings.ContractResolver = new CamelCasePropertyNamesContractResolver();
            settings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
            settings.NullValueHandling = NullValueHandling.Ignore;
            settings.DateTimeZoneHandling = DateTimeZoneHandling.Utc;
            settings.DateFormatHandling = DateFormatHandling.IsoDateFormat;
            // Fixed pattern with milliseconds and a literal Z, e.g. a time of 08:05:03.5 is
            // written as T08:05:03.500Z after the date part.
            settings.DateFormatString = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";
            settings.Converters.Add(new StringEnumConverter());
        }
    }
}
