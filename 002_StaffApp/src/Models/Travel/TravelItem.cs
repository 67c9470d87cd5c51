/*
 * Holds one travel item: checkout and change flags, a last-changed time and a status text. Its
 * sections, accounting and bill lists are stored as rows of DisplayfieldModel. HasDataChanged
 * compares these lists with another item's lists through MatchesBiggestSubSet.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using StaffApp.Extensions;
using StaffApp.Models.Travel;

namespace StaffApp.Models.Travel
{
    public class TravelItem
    {
        [JsonProperty("isCheckedOut")]
        public bool IsCheckedOut { get; set; } = false;

        [JsonProperty("hasChangedFromNORTAFEN")]
        public bool HasChangedFromNORTAFEN { get; set; } = false;

        /// <summary>
        /// LastChanged starts at DateTime.MinValue until a value is set or read from JSON.
        /// </summary>
        [JsonProperty("lastChanged")]
        public DateTime LastChanged { get; set; } = DateTime.MinValue;

        /// <summary>
        /// StatusDescription is a public field, not a property. Json.NET still binds it through its
        /// JsonProperty attribute.
        /// </summary>
        [JsonProperty("rstatus_besch")]
        public string StatusDescription = null;

        [JsonProperty("travelSections")]
        public List<List<DisplayfieldModel>> TravelSections { get; set; }

        [JsonProperty("accounting")]
        public List<DisplayfieldModel> Accounting { get; set; }

        [JsonProperty("expenseBills")]
        public List<List<DisplayfieldModel>> ExpenseBills { get; set; }

        [JsonProperty("driveTimes")]
        public List<List<DisplayfieldModel>> DriveTimes { get; set; }

        [JsonProperty("retrenchments")]
        public List<List<DisplayfieldModel>> Retrenchments { get; set; }

        [JsonProperty("kmBookEntries")]
        public List<List<DisplayfieldModel>> KmBookEntries { get; set; }

        /// <summary>
        /// Returns true as soon as one list differs, checking Accounting first, then the sections,
        /// bills, drive times and retrenchments, then the KM book entries, with || stopping at the
        /// first mismatch. Accounting is compared only when both items have it. The other five
        /// lists are handed to MatchesBiggestSubSet as they are.
        /// </summary>
        public bool HasDataChanged(TravelItem toCompare)
        {
            return (Accounting != null && toCompare.Accounting != null && !Accounting.MatchesBiggestSubSet(toCompare.Accounting))
                || (!TravelSections.MatchesBiggestSubSet(toCompare.TravelSections)
                    || !ExpenseBills.MatchesBiggestSubSet(toCompare.ExpenseBills)
                    || !DriveTimes.MatchesBiggestSubSet(toCompare.DriveTimes)
                    || !Retrenchments.MatchesBiggestSubSet(toCompare.Retrenchments)
                   )
                || !KmBookEntries.MatchesBiggestSubSet(toCompare.KmBookEntries);
        }
    }
}
