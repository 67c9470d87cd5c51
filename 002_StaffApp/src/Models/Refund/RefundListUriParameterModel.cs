/*
 * Parameters for listing refunds, filtered by a status string sent under "status".
 */
using System;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Newtonsoft.Json;

namespace StaffApp.Models.Refund
{
    public class RefundListUriParameterModel : IHttpParameter
    {
        public string Type { get; set; }
        public string Session { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
    }
}
