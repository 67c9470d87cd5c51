/*
 * Gathers what a day request returns: booking type, function, authorization level, date and edit
 * ranges, and the day itself. It also holds four lists whose items reuse TimesOfDayBookingsModel,
 * TimesOfDayInfosModel, TimesOfDayBalancesModel and TimesOfDaySpecialModel. It extends
 * ErrorResponseModel, so the base members come alongside these.
 */
using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models.Time
{
    public class TimesOfDayResponseModel : ErrorResponseModel
    {
        [JsonProperty("Buchungsart")]
        public string BookingType { get; set; }
        [JsonProperty("Funktion")]
        public string Function { get; set; }
        [JsonProperty("Berechtigung")]
        public int Authorization { get; set; }
        [JsonProperty("Datum Von")]
        public string DateFrom { get; set; }
        [JsonProperty("Datum Bis")]
        public string DateTo { get; set; }
        [JsonProperty("monat")]
        public int Month { get; set; }
        [JsonProperty("jahr")]
        public int Year { get; set; }
        /// <summary>
        /// Month, Year and Day are non-nullable ints. A missing key yields 0, and a JSON null fails
        /// deserialization.
        /// </summary>
        [JsonProperty("tag")]
        public int Day { get; set; }
        [JsonProperty("Bearbeiten Von")]
        public string EditFromDate { get; set; }
        [JsonProperty("Bearbeiten Bis")]
        public string EditUntilDate { get; set; }
        [JsonProperty("Buchungen")]
        public List<TimesOfDayBookingsModel> Bookings { get; set; }
        [JsonProperty("Infoliste")]
        public List<TimesOfDayInfosModel> InfoList { get; set; }
        [JsonProperty("Tagessalden")]
        public List<TimesOfDayBalancesModel> DailyTimeBalances { get; set; }
        [JsonProperty("Sondertage")]
        public List<TimesOfDaySpecialModel> SpecialDays { get; set; }
    }
}
