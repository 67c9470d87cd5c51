/*
 * Payload describing one requested absence: from and to dates and times, absence text and code,
 * substitute, a no-substitute flag and free info text; CheckAbsenceRequestModel wraps it under
 * "data".
 */
namespace StaffApp.Models.Absence
{
    using Newtonsoft.Json;

    public class AbsenceRequestModel
    {
        [JsonProperty("fromdate")]
        public string FromDate { get; set; }

        [JsonProperty("fromtime")]
        public string FromTime { get; set; }

        [JsonProperty("todate")]
        public string ToDate { get; set; }

        [JsonProperty("totime")]
        public string ToTime { get; set; }

        [JsonProperty("absence")]
        public string Absence { get; set; }

        [JsonProperty("absence_code")]
        public string AbsenceCode { get; set; }

        [JsonProperty("substitution")]
        public string Substitution { get; set; }

        /// <summary>
        /// The only non-string field, so it is written as a JSON true or false rather than text.
        /// </summary>
        [JsonProperty("nosubstitution")]
        public bool NoSubstitution { get; set; }

        [JsonProperty("info")]
        public string Info { get; set; }
    }
}
