/*
 * Request body holding a session value and a message text, serialized under "session" and
 * "message".
 */
using Newtonsoft.Json;

namespace StaffApp.Models.Time
{
    public class TimeAttestForwardRequestModel
    {
        [JsonProperty("session")]
        public string Session { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
