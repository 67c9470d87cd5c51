/*
 * Response to a travel forward with a status, a receipt number, the forward flag and a message.
 */
using Newtonsoft.Json;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;

namespace StaffApp.Models.Travel
{
    public class TravelForwardResponseModel: ErrorResponseModel
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("belnr")]
        public string ReceiptNr { get; set; }

        [JsonProperty("weiterleiten")]
        public bool Forward { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        /// <summary>
        /// IsFixable starts as true, so a response without a "fixable" key reads as fixable.
        /// </summary>
        [JsonProperty("fixable")]
        public bool IsFixable { get; set; } = true;
    }
}
