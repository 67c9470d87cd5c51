/*
 * Holds one info entry of a day read from JSON, with row id, date, title, message, kind, type and
 * state all kept as strings.
 */
using System;
using Newtonsoft.Json;

namespace StaffApp.Models.Time
{
    public class TimesOfDayInfosModel
    {
        [JsonProperty("rowid")]
        public string RowId { get; set; }
        [JsonProperty("datum")]
        public string Date { get; set; }
        [JsonProperty("titel")]
        public string Title { get; set; }
        [JsonProperty("meldung")]
        public string Message { get; set; }
        [JsonProperty("art")]
        public string Kind { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        /// <summary>
        /// State is bound to the lower-case status key.
        /// </summary>
        [JsonProperty("status")]
        public string State { get; set; }
    }
}
