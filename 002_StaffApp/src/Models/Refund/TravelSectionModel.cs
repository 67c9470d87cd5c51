/*
 * A travel section made of the inherited period plus country, destination, text, purpose,
 * location, departure and transport, several paired with a description. Because the class derives
 * from TimeModel, the same JSON object also fills the four date and time strings.
 */
using Com.Sage.AllaRix.Reusable.Converter;
using Newtonsoft.Json;

namespace StaffApp.Models.Refund
{
    public class TravelSectionModel : TimeModel
    {
        [JsonProperty("land")]
        public string Country { get; set; }

        [JsonProperty("land_besch")]
        public string CountryDescription { get; set; }

        [JsonProperty("ziel")]
        public string Destination { get; set; }

        [JsonProperty("rtext")]
        public string TravelText { get; set; }

        [JsonProperty("zweck")]
        public string Purpose { get; set; }

        [JsonProperty("ort")]
        public string Location { get; set; }

        [JsonProperty("ort_besch")]
        public string LocationDescription { get; set; }

        [JsonProperty("abfahrt")]
        public string Departure { get; set; }

        /// <summary>
        /// CloseArea and Taxable are read through StringToBoolConverter instead of as plain JSON
        /// booleans.
        /// </summary>
        [JsonProperty("nahbereich")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool CloseArea { get; set; }

        [JsonProperty("ffstfr")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool Taxable { get; set; }

        [JsonProperty("transport")]
        public string Transport { get; set; }

        [JsonProperty("transport_besch")]
        public string TransportDescription { get; set; }
    }
}
