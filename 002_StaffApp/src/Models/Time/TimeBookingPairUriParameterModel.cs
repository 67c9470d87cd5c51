/*
 * Parameters for requesting one booking pair by row id, implementing IHttpParameter. Only RowID
 * carries a JSON name, "rowid".
 */
using System;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Newtonsoft.Json;

namespace StaffApp.Models.Time
{
    public class TimeBookingPairUriParameterModel : IHttpParameter
    {
        public string Type { get; set; }

        public string Session { get; set; }

        [JsonProperty("rowid")]
        public string RowID { get; set; }
    }
}
