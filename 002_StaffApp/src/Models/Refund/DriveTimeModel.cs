/*
 * Adds a category, a kind and its _besch text to the members inherited from TimeModel.
 */
using System;
using Newtonsoft.Json;

namespace StaffApp.Models.Refund
{
    public class DriveTimeModel : TimeModel
    {
        [JsonProperty("kategorie")]
        public String Category { get; set; }
        [JsonProperty("art")]
        public String Kind { get; set; }
        [JsonProperty("art_besch")]
        public String KindDescription { get; set; }
    }
}
