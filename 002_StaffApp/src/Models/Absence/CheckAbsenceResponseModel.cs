/*
 * Result of checking an absence request: messages, the span as numeric and string from and to
 * times, hour and day counts and a substitute ID, on top of ErrorResponseModel's error fields.
 */
namespace StaffApp.Models.Absence
{
    using Newtonsoft.Json;
    using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;

    public class CheckAbsenceResponseModel : ErrorResponseModel
    {
        [JsonProperty("messages")]
        public ResponseMessages[] Messages { get; set; }

        /// <summary>
        /// Unlike the request model's string times, these times and the counts below are typed
        /// long.
        /// </summary>
        [JsonProperty("fromTime")]
        public long FromTime { get; set; }
        [JsonProperty("toTime")]
        public long ToTime { get; set; }
        [JsonProperty("fromTimeString")]
        public string FromTimeString { get; set; }
        [JsonProperty("toTimeString")]
        public string ToTimeString { get; set; }
        [JsonProperty("hours")]
        public long Hours { get; set; }
        [JsonProperty("estunden")]
        public long EHours { get; set; }
        [JsonProperty("days")]
        public long Days { get; set; }
        [JsonProperty("substID")]
        public string SubstID { get; set; }
    }
}
