/*
 * Parameters for fetching one certificate by document number, implementing IHttpParameter.
 * DocumentNr is an int, so an unset value is 0.
 */
using System;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Newtonsoft.Json;

namespace StaffApp.Models.Travel
{
    public class CertificateParameterModel: IHttpParameter
    {
        public string Type { get; set; }

        public string Session { get; set; } 

        [JsonProperty("documentNr")]
        public int DocumentNr { get; set; }
    }
}
