/*
 * Begin and end dates and times of a period, all kept as strings under their own JSON keys;
 * TravelSectionModel inherits them.
 */
using Newtonsoft.Json;

namespace StaffApp.Models.Refund
{
    public class TimeModel
    {
        [JsonProperty("datvon")]
        public string BeginDate { get; set; }

        [JsonProperty("zeitvon")]
        public string BeginTime { get; set; }

        [JsonProperty("datbis")]
        public string EndDate { get; set; }

        [JsonProperty("zeitbis")]
        public string EndTime { get; set; }
    }
}
