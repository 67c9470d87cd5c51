/*
 * One archived certificate entry: a package, a kind with its description, a date string and a
 * numeric document number. CertificateArchiveResponseModel lists these entries.
 */
using Newtonsoft.Json;

namespace StaffApp.Models.Travel
{
    public class CertificateArchiveItem
    {
        [JsonProperty("paket")]
        public string Paket { get; set; }

        [JsonProperty("art")]
        public string Kind { get; set; }

        [JsonProperty("art_besch")]
        public string KindDescription { get; set; }

        [JsonProperty("datum")]
        public string Date { get; set; }

        [JsonProperty("doknr")]
        public int DocumentNr { get; set; }
    }
}
