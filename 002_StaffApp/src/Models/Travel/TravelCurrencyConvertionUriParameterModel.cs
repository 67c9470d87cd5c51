/*
 * Parameters for a currency conversion lookup, implementing IHttpParameter. Currency and Date are
 * strings named "currency" and "date", while Type and Session carry no JSON name.
 */
using System;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Newtonsoft.Json;

namespace StaffApp.Models.Travel
{
    public class TravelCurrencyConvertionUriParameterModel : IHttpParameter
    {
        public string Type { get; set; }

        public string Session { get; set; }

        [JsonProperty("currency")]
        public string Currency { get; set; }

        [JsonProperty("date")]
        public string Date { get; set; }
    }
}
