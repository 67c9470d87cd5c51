/*
 * Request envelope for creating an absence, with the payload under "data" and the session under
 * "rowid".
 */
using Newtonsoft.Json;
using StaffApp.Models.Absence;

namespace StaffApp.TimeBooking.Model
{
    public class AbsenceCreateRequestModel
    {
        [JsonProperty("data")]
        public AbsenceRequestModel Data { get; set; }

        [JsonProperty("rowid")]
        public string Session { get; set; }
    }
}
