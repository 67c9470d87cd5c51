/*
 * Parameters for requesting pay slips by year and month, with a password and a count. Year and
 * month are strings here, although PaySlipItem reads them as integers.
 */
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Newtonsoft.Json;

namespace StaffApp.Models.PaySlip
{
    public class PaySlipHistoryParameterModel : IHttpParameter
    {
        public string Type { get; set; }
        public string Session { get; set; }

        [JsonProperty("year")]
        public string Year { get; set; }

        [JsonProperty("month")]
        public string Month { get; set; }

        [JsonProperty("pwd")]
        public string Password { get; set; }

        [JsonProperty("count")]
        public int Count { get; set; }
    }
}
