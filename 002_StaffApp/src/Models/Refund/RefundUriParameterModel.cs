/*
 * Parameters for loading one refund, identified by the bill number sent under "billNr".
 */
using System;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Newtonsoft.Json;

namespace StaffApp.Models.Refund
{
    public class RefundUriParameterModel : IHttpParameter
    {
        public string Type { get; set; }
        public string Session { get; set; }
        [JsonProperty("billNr")]
        public string BillNumber { get; set; }
    }
}
