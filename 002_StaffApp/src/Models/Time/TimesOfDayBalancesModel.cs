/*
 * Describes one daily balance row read from JSON. Every value, including balance, colours and
 * minute type, is kept as a string, and one key, Art Minuten, contains a space.
 */
using Newtonsoft.Json;

namespace StaffApp.Models.Time
{
    public class TimesOfDayBalancesModel
    {
        [JsonProperty("Saldo")]
        public string Balance { get; set; }
        [JsonProperty("Beschreibung")]
        public string Description { get; set; }
        [JsonProperty("Hintergrundfarbe")]
        public string BackgroundColor { get; set; }
        [JsonProperty("Schriftfarbe")]
        public string TextColor { get; set; }
        [JsonProperty("Art Minuten")]
        public string MinutesType { get; set; }
        [JsonProperty("Wert")]
        public string Value { get; set; }
    }
}
