/*
 * Per-date entries for breakfast, lunch and dinner. Each meal has a flag, a country code with its
 * description, a percentage and a label, all read from separate JSON keys.
 */
using Com.Sage.AllaRix.Reusable.Converter;
using Newtonsoft.Json;

namespace StaffApp.Models.Refund
{
    public class RetrenchmentModel
    {
        [JsonProperty("datum")]
        public string Date { get; set; }

        /// <summary>
        /// The three meal flags pass through StringToBoolConverter, so their JSON values are
        /// handled by that converter and not read as plain booleans.
        /// </summary>
        [JsonProperty("kuerzfs")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool Breakfast { get; set; }

        [JsonProperty("kuerzmi")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool Lunch { get; set; }

        [JsonProperty("kuerzab")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool Dinner { get; set; }

        [JsonProperty("landfs")]
        public string BreakfastCountry { get; set; }

        [JsonProperty("landmi")]
        public string LunchCountry { get; set; }

        [JsonProperty("landab")]
        public string DinnerCountry { get; set; }

        [JsonProperty("landfs_besch")]
        public string BreakfastCountryDescription { get; set; }

        [JsonProperty("landmi_besch")]
        public string LunchCountryDescription { get; set; }

        [JsonProperty("landab_besch")]
        public string DinnerCountryDescription { get; set; }

        /// <summary>
        /// Percentages stay strings as sent; nothing here converts them to numbers, so any
        /// arithmetic needs its own parsing.
        /// </summary>
        [JsonProperty("prozfs")]
        public string BreakfastPercentage { get; set; }

        [JsonProperty("prozmi")]
        public string LunchPercentage { get; set; }

        [JsonProperty("prozab")]
        public string DinnerPercentage { get; set; }

        [JsonProperty("kuerzfs_besch")]
        public string BreakfastLabel { get; set; }

        [JsonProperty("kuerzmi_besch")]
        public string LunchLabel { get; set; }

        [JsonProperty("kuerzab_besch")]
        public string DinnerLabel { get; set; }
    }
}
