/*
 * Request body that names the user, session and travel id, and carries the Forward flag under
 * "weiterleiten".
 */
using Newtonsoft.Json;

namespace StaffApp.Models.Travel
{
    public class TravelForwardRequestModel
    {
        [JsonProperty("user")]
        public string User { get; set; }

        [JsonProperty("session")]
        public string Session { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("weiterleiten")]
        public bool Forward { get; set; }
    }
}
