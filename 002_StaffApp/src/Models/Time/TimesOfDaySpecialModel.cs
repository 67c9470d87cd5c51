/*
 * Holds one special day as a date string and its description text.
 */
using Newtonsoft.Json;

namespace StaffApp.Models.Time
{
    public class TimesOfDaySpecialModel
    {
        [JsonProperty("datum")]
        public string Date { get; set; }
        [JsonProperty("besch")]
        public string Description { get; set; }
    }
}
