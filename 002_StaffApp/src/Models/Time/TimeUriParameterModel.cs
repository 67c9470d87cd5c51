/*
 * Request parameters that name one day by year, month and day.
 */
using System;
using Newtonsoft.Json;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;

namespace StaffApp.Models.Time
{
    public class TimeUriParameterModel : IHttpParameter
    {
        public string Type { get; set; }
        public string Session { get; set; }
        /// <summary>
        /// These are non-nullable Int32 values, so an unset value is sent as 0 rather than left
        /// out, unlike the nullable Month and Year in TimeDocumentUriParameterModel.
        /// </summary>
        [JsonProperty("year")]
        public Int32 Year { get; set; }
        [JsonProperty("month")]
        public Int32 Month { get; set; }
        [JsonProperty("day")]
        public Int32 Day { get; set; }
    }
}
