/*
 * Request body for a forgot-password call, serialized with lower-case "user" and "type" keys.
 */
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.SessionManagement.Models
{
    public class ForgotPasswordRequestBody
    {
        [JsonProperty("user")]
        public string User { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
