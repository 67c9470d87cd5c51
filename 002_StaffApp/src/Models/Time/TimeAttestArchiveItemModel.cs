/*
 * One archive entry as listed in TimeAttestArchiveResponseModel: status, period and version as
 * strings, plus a numeric document number and a document type.
 */
using System;
using Newtonsoft.Json;

namespace StaffApp.Models.Time
{
    public class TimeAttestArchiveItemModel
    {
        [JsonProperty("Status")]
        public string Status { get; set; }

        [JsonProperty("Periode")]
        public string Periode { get; set; }

        [JsonProperty("Version")]
        public string Version { get; set; }

        [JsonProperty("doknr")]
        public int DocumentNr { get; set; }

        [JsonProperty("dokart")]
        public string DocumentType { get; set; }
    }
}
