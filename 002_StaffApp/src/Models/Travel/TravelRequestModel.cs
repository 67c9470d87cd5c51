/*
 * Request body sending a travel item with the user, session and id. ReturnAsJson is a bool sent
 * under "returnAsJson" and is false unless set.
 */
using Newtonsoft.Json;

namespace StaffApp.Models.Travel
{
    public class TravelRequestModel
    {
        [JsonProperty("user")]
        public string User { get; set; }

        [JsonProperty("session")]
        public string Session { get; set; }

        [JsonProperty("item")]
        public TravelItem Item { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("returnAsJson")]
        public bool ReturnAsJson { get; set; }
    }
}
