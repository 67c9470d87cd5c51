/*
 * Response with five integer policy values read from the server's own JSON keys; a key missing
 * from the JSON leaves its property at the int default of 0, since none declares an initializer.
 */
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.SessionManagement.Models
{
    public class PasswordSetting : ErrorResponseModel
    {

        [JsonProperty("anzzeichen")]
        public int MinimumCharacterCount { get; set; }

        [JsonProperty("anzkategorien")]
        public int CategoryCount { get; set; }

        [JsonProperty("ablauf")]
        public int DaysToExpire { get; set; }

        [JsonProperty("maxfehlversuche")]
        public int MaximumRetryCount { get; set; }

        [JsonProperty("wiederverwenden")]
        public int MaximumReuseCount { get; set; }

    }
}
