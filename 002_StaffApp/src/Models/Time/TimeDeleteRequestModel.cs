/*
 * Request body for deleting: a session value and a plain string under "data".
 */
using Newtonsoft.Json;

namespace StaffApp.Models.Time
{
    public class TimeDeleteRequestModel
    {
        [JsonProperty("session")]
        public string Session { get; set; }

        [JsonProperty("data")]
        public string Data { get; set; }
    }
}
