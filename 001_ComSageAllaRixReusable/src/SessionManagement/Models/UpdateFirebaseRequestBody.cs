/*
 * Request body carrying an old and a new token; ReturnAsJson is serialized as a JSON boolean under
 * "returnAsJson".
 */
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.SessionManagement.Models
{
    public class UpdateFirebaseRequestBody
    {
        [JsonProperty("oldToken")]
        public string OldToken { get; set; }

        [JsonProperty("newToken")]
        public string NewToken { get; set; }

        [JsonProperty("returnAsJson")]
        public bool ReturnAsJson { get; set; }
    }
}
