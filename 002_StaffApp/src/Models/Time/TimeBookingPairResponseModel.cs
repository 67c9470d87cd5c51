/*
 * Holds one time booking pair as sent by the server. It carries the booking type, function and
 * rights, the row id and edit window, and the coming and leaving sides, each with a date, time,
 * reason and reason text. It also has an absence, three day flags, a comment and several
 * additional fields.
 */
using Newtonsoft.Json;
using Com.Sage.AllaRix.Reusable.Converter;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;

namespace StaffApp.Models.Time
{
    public class TimeBookingPairResponseModel : ErrorResponseModel
    {
        [JsonProperty("Buchungsart")]
        public string BookingType { get; set; }

        [JsonProperty("Funktion")]
        public string Function { get; set; }

        /// <summary>
        /// Rights is a long, unlike the int Access in TimeAttestForwardResponseModel, and a missing
        /// key leaves 0.
        /// </summary>
        [JsonProperty("Berechtigung")]
        public long Rights { get; set; }

        [JsonProperty("rowid")]
        public string RowId { get; set; }

        /// <summary>
        /// The keys "Bearbeiten Von" and "Bearbeiten Bis" contain a space and must be matched
        /// exactly.
        /// </summary>
        [JsonProperty("Bearbeiten Von")]
        public string EditFrom { get; set; }

        [JsonProperty("Bearbeiten Bis")]
        public string EditUntil { get; set; }

        [JsonProperty("genid")]
        public string GenId { get; set; }

        [JsonProperty("datum")]
        public string Date { get; set; }

        /// <summary>
        /// The coming side is split into a date ("zvondat"), a time ("zvon"), a reason code and its
        /// description. The leaving side mirrors this with the "zbis" keys.
        /// </summary>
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

        /// <summary>
        /// Reserved, Lecture and FollowingDay are read through StringToBoolConverter, so their JSON
        /// values pass through that converter instead of Json.NET's default bool reading.
        /// </summary>
        [JsonProperty("vormerk")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool Reserved { get; set; }

        [JsonProperty("vortag")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool Lecture { get; set; }

        [JsonProperty("folgetag")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool FollowingDay { get; set; }

        [JsonProperty("kommentar")]
        public string Comment { get; set; }

        [JsonProperty("kst")]
        public string Kst { get; set; }

        /// <summary>
        /// Addition01 to Addition05 and Addition are independent string fields bound to "zusatz01"
        /// through "zusatz05" and "zusatz".
        /// </summary>
        [JsonProperty("zusatz01")]
        public string Addition01 { get; set; }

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

        [JsonProperty("zusatz")]
        public string Addition { get; set; }

    }
}
