using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.HttpServiceClient.Models
{
    /// <summary>
    /// Error body that GetBytes parses from a JSON-looking byte reply; a filled Messages or Message
    /// marks it as a normal server answer.
    /// </summary>
    public class StreamErrorResponseModel : ErrorResponseModel
    {
        [JsonProperty("messages")]
        public ResponseMessages[] Messages { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
