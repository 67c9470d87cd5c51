/*
 * Reply with the list of monthly pay slips and messages, using the same AnnualPaySlipMessage type
 * as the annual reply.
 */
using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models.PaySlip
{
    public class PaySlipHistoryResponseModel : ErrorResponseModel
    {
        [JsonProperty("Payslips")]
        public List<PaySlipItem> PaySlips { get; set; }
        [JsonProperty("messages")]
        public List<AnnualPaySlipMessage> Messages { get; set; }
    }
}
