/*
 * Reply to a forward request with status, receipt number, forward flag and message on top of the
 * ErrorResponseModel members.
 */
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models.Expense
{
    public class ExpenseForwardResponseModel : ErrorResponseModel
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
        /// Starts as true, so a reply without the "fixable" key still leaves IsFixable true; only
        /// an explicit false clears it.
        /// </summary>
        [JsonProperty("fixable")]
        public bool IsFixable { get; set; } = true;
    }
}
