/*
 * Reply to time/lastBooking; Text binds by its own name, while From and Until bind to "Von" and
 * "Bis".
 */
using Newtonsoft.Json;

namespace StaffApp.TimeBooking.Model
{
    public class LastBookingResponseModel
    {
        public string Text { get; set; }

        [JsonProperty("Von")]
        public string From { get; set; }

        [JsonProperty("Bis")]
        public string Until { get; set; }
    }
}
