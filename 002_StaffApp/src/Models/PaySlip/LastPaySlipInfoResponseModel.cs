/*
 * Reply giving the month and year of the latest pay slip and whether it needs a password.
 */
using Com.Sage.AllaRix.Reusable.Converter;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models.PaySlip
{
    public class LastPaySlipInfoResponseModel : ErrorResponseModel
    {
        [JsonProperty("month")]
        public int Month { get; set; }

        [JsonProperty("year")]
        public int Year { get; set; }

        /// <summary>
        /// Goes through StringToBoolConverter, so the JSON value is handled by that converter
        /// rather than read as a plain boolean.
        /// </summary>
        [JsonProperty("isPwdRequired")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool IsPasswordRequired { get; set; }
    }
}
