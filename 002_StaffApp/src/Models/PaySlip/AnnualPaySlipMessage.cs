/*
 * Holds a single message text read from "msg".
 */
using Newtonsoft.Json;

namespace StaffApp.Models.PaySlip
{
    public class AnnualPaySlipMessage
    {
        [JsonProperty("msg")]
        public string Message { get; set; }
    }
}
