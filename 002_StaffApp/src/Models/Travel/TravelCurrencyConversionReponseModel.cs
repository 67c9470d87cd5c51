/*
 * Response holding a conversion rate. The rate is kept as a string, so callers must parse it
 * themselves.
 */
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models.Travel
{
    public class TravelCurrencyConversionReponseModel : ErrorResponseModel
    {
        [JsonProperty("rate")]
        public string ConversionRate { get; set; }
    }
}
