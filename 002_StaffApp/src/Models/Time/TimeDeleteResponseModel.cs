/*
 * Response to a delete call with a function, a long authorization value and a status, plus the
 * ErrorResponseModel members. A missing "Berechtigung" leaves 0.
 */
using Newtonsoft.Json;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;

namespace StaffApp.Models.Time
{
    public class TimeDeleteResponseModel : ErrorResponseModel
    {
        [JsonProperty("Funktion")]
        public string Function { get; set; }

        [JsonProperty("Berechtigung")]
        public long Authorization { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }
    }
}
