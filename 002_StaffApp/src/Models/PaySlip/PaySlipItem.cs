/*
 * One monthly pay slip: month and year as integers, a password marker and a creation value as
 * strings, a description, and an integer Valid read from "gueltig".
 */
using Newtonsoft.Json;

namespace StaffApp.Models.PaySlip
{
    public class PaySlipItem
    {
        [JsonProperty("month")]
        public int Month { get; set; }

        [JsonProperty("year")]
        public int Year { get; set; }

        [JsonProperty("pwd")]
        public string IsPasswordProtected { get; set; }

        [JsonProperty("besch")]
        public string Description { get; set; }

        [JsonProperty("erstellt")]
        public string Created { get; set; }

        [JsonProperty("gueltig")]
        public int Valid { get; set; }
    }
}
