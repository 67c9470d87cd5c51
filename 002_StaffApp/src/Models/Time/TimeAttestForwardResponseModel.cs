/*
 * Response returned for a time attest forward, with a function, an access level, schema info, the
 * period bounds, a status and a message.
 */
using Newtonsoft.Json;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;

namespace StaffApp.Models.Time
{
    public class TimeAttestForwardResponseModel: ErrorResponseModel
    {
        [JsonProperty("Funktion")]
        public string Function { get; set; }

        /// <summary>
        /// Access is an int, so a missing key leaves 0.
        /// </summary>
        [JsonProperty("Berechtigung")]
        public int Access { get; set; }

        [JsonProperty("SchemaInfo")]
        public string SchemaInfo { get; set; }

        /// <summary>
        /// The keys "Periode von" and "Periode bis" contain a space and must be matched exactly as
        /// written here.
        /// </summary>
        [JsonProperty("Periode von")]
        public string PeriodStart { get; set; }

        [JsonProperty("Periode bis")]
        public string PeriodEnd { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
