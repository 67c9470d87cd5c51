/*
 * Parameters for a lookup by licence plate and date; the JSON key is spelled "licenceplate", while
 * the property is LicensePlate.
 */
using System;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Newtonsoft.Json;

namespace StaffApp.Models.KmBook
{
    public class KmUriParameterModel : IHttpParameter
    {
        public string Type { get; set; }
        public string Session { get; set; }
        [JsonProperty("licenceplate")]
        public string LicensePlate { get; set; }
        [JsonProperty("date")]
        public string Date { get; set; }
    }
}
