/*
 * Response for a project selection list. The "data" key holds SelectListProjectItem entries, each
 * with a description, Kst, a start value, a blocked flag, an absence code and the project.
 */
using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models
{
    public class SelectListProjectModel: ErrorResponseModel
    {
        [JsonProperty("data")]
        public List<SelectListProjectItem> Data { get; set; }
    }

    public class SelectListProjectItem
    {
        [JsonProperty("besch")]
        public string Description { get; set; }

        [JsonProperty("kst")]
        public string Kst { get; set; }

        [JsonProperty("pvon")]
        public string ProjectFrom { get; set; }

        /// <summary>
        /// ProjectBlocked is a bool bound to "kzprojekt", so a missing key leaves it false.
        /// </summary>
        [JsonProperty("kzprojekt")]
        public bool ProjectBlocked { get; set; }

        [JsonProperty("abwcode")]
        public string AbsenceCode { get; set; }

        [JsonProperty("projekt")]
        public string Project { get; set; }
    }
}
