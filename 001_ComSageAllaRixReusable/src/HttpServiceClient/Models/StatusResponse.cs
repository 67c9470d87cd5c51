using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.HttpServiceClient.Models
{
    /// <summary>
    /// Error response that also reads the JSON "status" and "message" fields from a reply.
    /// </summary>
    public class StatusResponse : ErrorResponseModel
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
