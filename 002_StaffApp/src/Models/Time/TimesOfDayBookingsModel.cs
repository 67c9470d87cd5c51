/*
 * Describes one time booking of a day as read from JSON. It holds row and gen ids, start and end
 * dates and times, reasons with their _besch texts, absence, cost and project fields, five
 * addition slots and a comment. Everything is a string except three flags, which go through
 * StringToBoolConverter, so that converter rather than Json.NET's default handling turns the JSON
 * value into a Boolean.
 */
using System;
using Com.Sage.AllaRix.Reusable.Converter;
using Newtonsoft.Json;

namespace StaffApp.Models.Time
{
    public class TimesOfDayBookingsModel
    {
        [JsonProperty("rowid")]
        public string RowId { get; set; }
        [JsonProperty("genid")]
        public string GenId { get; set; }
        [JsonProperty("datum")]
        public string Date { get; set; }
        [JsonProperty("zvondat")]
        public string TimeBookingFromDate { get; set; }
        [JsonProperty("zvon")]
        public string TimeBookingFrom { get; set; }
        [JsonProperty("zvonabw")]
        public string ComingReason { get; set; }
        [JsonProperty("zvonabw_besch")]
        public string ComingReasonDescription { get; set; }
        [JsonProperty("zbisdat")]
        public string TimeBookingUntilDate { get; set; }
        [JsonProperty("zbis")]
        public string TimeBookingUntil { get; set; }
        [JsonProperty("zbisabw")]
        public string LeavingReason { get; set; }
        [JsonProperty("zbisabw_besch")]
        public string LeavingReasonDescription { get; set; }
        [JsonProperty("abw")]
        public string Absence { get; set; }
        [JsonProperty("abw_besch")]
        public string AbsenceLabel { get; set; }
        [JsonProperty("kst")]
        public string Kst { get; set; }
        /// <summary>
        /// Addition maps zusatz01, while the others keep their number in the name, from Addition02
        /// to Addition05.
        /// </summary>
        [JsonProperty("zusatz01")]
        public string Addition { get; set; }
        [JsonProperty("zusatz02")]
        public string Addition02 { get; set; }
        [JsonProperty("zusatz03")]
        public string Addition03 { get; set; }
        [JsonProperty("zusatz04")]
        public string Addition04 { get; set; }
        [JsonProperty("zusatz05")]
        public string Addition05 { get; set; }
        [JsonProperty("projekt")]
        public string Project { get; set; }
        [JsonProperty("paket")]
        public string Paket { get; set; }
        [JsonProperty("kommentar")]
        public string Comment { get; set; }
        /// <summary>
        /// The converter attribute applies only to the property it sits on. Removing it puts
        /// Json.NET's own Boolean reading in place of the converter for that key.
        /// </summary>
        [JsonProperty("vormerk")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public Boolean Reserved { get; set; }
        [JsonProperty("vortag")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public Boolean Lecture { get; set; }
        [JsonProperty("folgetag")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public Boolean FollowingDay { get; set; }
    }
}
