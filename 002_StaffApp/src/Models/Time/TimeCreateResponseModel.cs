/*
 * Response to a create call with status and message strings, besides the ErrorResponseModel
 * members.
 */
using Newtonsoft.Json;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;

namespace StaffApp.Models.Time
{
    public class TimeCreateResponseModel : ErrorResponseModel
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
