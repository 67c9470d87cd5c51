/*
 * Request body pairing a session string with an AbsenceRequestModel sent under "data".
 */
namespace StaffApp.Models.Absence
{
    using Newtonsoft.Json;

    public class CheckAbsenceRequestModel
    {
        [JsonProperty("session")]
        public string Session { get; set; }

        [JsonProperty("data")]
        public AbsenceRequestModel Data { get; set; }
    }
}
