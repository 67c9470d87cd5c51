/*
 * Holds a month-level result read from JSON. It carries identifiers, month and year, a date range,
 * and several string lists that group lines by kind, such as errors, hints, bookings and
 * approvals.
 */
using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models.Time
{
    public class TimesInfoOfMonthResponseModel : ErrorResponseModel
    {
        /// <summary>
        /// Fnr and Pnr are long, so values beyond the Int32 range still fit.
        /// </summary>
        [JsonProperty("fnr")]
        public long Fnr { get; set; }
        [JsonProperty("pnr")]
        public long Pnr { get; set; }
        [JsonProperty("monat")]
        public int Month { get; set; }
        [JsonProperty("jahr")]
        public int Year { get; set; }
        [JsonProperty("Funktion")]
        public string Function { get; set; }
        [JsonProperty("Berechtigung")]
        public int Authorization { get; set; }
        /// <summary>
        /// Keys such as Datum Von and Datum Bis contain a space. JsonProperty matches them exactly,
        /// so the space must stay in the attribute string.
        /// </summary>
        [JsonProperty("Datum Von")]
        public string DateFrom { get; set; }
        [JsonProperty("Datum Bis")]
        public string DateUntil { get; set; }
        [JsonProperty("SchemaInfo")]
        public string SchemaInfo { get; set; }
        /// <summary>
        /// Each list stays null when its key is absent, so callers cannot count on an empty list.
        /// </summary>
        [JsonProperty("Fehler")]
        public List<string> Errors { get; set; }
        [JsonProperty("Hinweis")]
        public List<string> Hints { get; set; }
        [JsonProperty("Information")]
        public List<string> Informations { get; set; }
        [JsonProperty("Buchungen")]
        public List<string> Bookings { get; set; }
        [JsonProperty("Genehmigung")]
        public List<string> Approvals { get; set; }
        [JsonProperty("Sondertage")]
        public List<string> SpecialDays { get; set; }
        [JsonProperty("Sonstiges")]
        public List<string> Others { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
