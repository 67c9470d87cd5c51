/*
 * Booking reason read from JSON: a code, a display name and optional flags for whether it carries
 * a time and whether that time is required.
 */
using Newtonsoft.Json;
using Com.Sage.AllaRix.Reusable.Converter;

namespace StaffApp.DataObjects
{
    public class AbsenceType
    {
        /// <summary>
        /// Without JsonProperty it binds by its own name; TimeBookingResult replaces a placeholder
        /// reason with null.
        /// </summary>
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool IsPlaceholder { get; set; } = false;

        [JsonProperty("abwcode")]
        public string Code { get; set; }

        [JsonProperty("besch")]
        public string Name { get; set; }

        [JsonProperty("uhrzeit")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool? HasTime { get; set; }

        [JsonProperty("uhrzeit_pflicht")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool? TimeIsRequired { get; set; }
    }
}
