/*
 * Request body pairing a session value with the bookings to create, which are placed under "data".
 */
using Newtonsoft.Json;

namespace StaffApp.Models.Time
{
    public class TimeCreateRequestModel
    {
        [JsonProperty("session")]
        public string Session { get; set; }

        [JsonProperty("data")]
        public TimesOfDayBookingsModel Data { get; set; }
    }
}
