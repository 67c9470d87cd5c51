/*
 * Holds one job offering as received in JSON. JobListResponseModel collects these in its
 * JobOfferings list.
 */
using Newtonsoft.Json;

namespace StaffApp.Models
{
    public class JobEntryModel
    {
        [JsonProperty("bwcode")]
        public string Code
        {
            get;
            set;
        }

        [JsonProperty("objnr")]
        public int ObjectNr { get; set; }

        [JsonProperty("besch")]
        public string Description { get; set; }

        [JsonProperty("von")]
        public string DateFrom { get; set; }

        /// <summary>
        /// HasAmount is bound to "refempapp", not to "refbetr", which feeds Amount. The two are
        /// separate fields.
        /// </summary>
        [JsonProperty("refempapp")]
        public bool HasAmount { get; set; }

        [JsonProperty("refbetr")]
        public string Amount { get; set; }

        /// <summary>
        /// Days, ObjectNr and Template are ints, so a missing key leaves 0.
        /// </summary>
        [JsonProperty("reftage")]
        public int Days { get; set; }

        [JsonProperty("refid")]
        public string Id { get; set; }

        [JsonProperty("template")]
        public int Template { get; set; }

        [JsonProperty("reflink")]
        public string Link { get; set; }
    }
}
