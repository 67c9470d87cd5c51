using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.HttpServiceClient.Models
{
    /// <summary>
    /// One entry of a JSON "messages" array: its type, the related field names and the message
    /// text.
    /// </summary>
    public class ResponseMessages
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("fields")]
        public string[] Fields { get; set; }

        [JsonProperty("msg")]
        public string Message { get; set; }
    }
}
