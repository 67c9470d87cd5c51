/*
 * Pairs a user and an id with one TravelItem under "item". Unlike the other responses, it has no
 * ErrorResponseModel base.
 */
using Newtonsoft.Json;

namespace StaffApp.Models.Travel
{
    public class TravelItemsResponseModel
    {
        [JsonProperty("user")]
        public string User { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("item")]
        public TravelItem Item { get; set; }
    }
}
