/*
 * Response carrying a job list: a status text, a link read from "reflink_Uebersicht" and the
 * offerings under "Ausschreibungen", on top of what ErrorResponseModel declares.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json.Linq;

namespace StaffApp.Models
{
    public class JobListResponseModel : ErrorResponseModel
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("reflink_Uebersicht")]
        public string RefLinkIndexPage { get; set; }

        [JsonProperty("Ausschreibungen")]
        public List<JobEntryModel> JobOfferings { get; set; }
    }
}
