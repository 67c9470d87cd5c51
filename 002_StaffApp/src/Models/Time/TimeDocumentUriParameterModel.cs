/*
 * Request parameters for a document. Type and Session carry no JsonProperty, and doknr is a string
 * that defaults to null.
 */
using System;
using Newtonsoft.Json;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;

namespace StaffApp.Models.Time
{
    public class TimeDocumentUriParameterModel : IHttpParameter
    {
        public string Type { get; set; }
        public string Session { get; set; }
        [JsonProperty("doknr")]
        public string DocumentNumber { get; set; } = null;
        /// <summary>
        /// Month and Year are nullable, so either may be left unset.
        /// </summary>
        [JsonProperty("month")]
        public int? Month { get; set; }
        [JsonProperty("year")]
        public int? Year { get; set; }
    }
}
