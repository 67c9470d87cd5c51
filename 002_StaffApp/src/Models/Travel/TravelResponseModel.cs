/*
 * Response carrying only an id string, besides the ErrorResponseModel members.
 */
using Newtonsoft.Json;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;

namespace StaffApp.Models.Travel
{
    public class TravelResponseModel : ErrorResponseModel
    {
        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
