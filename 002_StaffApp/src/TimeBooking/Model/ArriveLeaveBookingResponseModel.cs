/*
 * Reply to a booking post: ErrorResponseModel's error fields plus a status, a date, a display text
 * and from/until values for time and absence.
 */
using Com.Sage.AllaRix.Reusable.Converter;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.TimeBooking.Model
{
    public class ArriveLeaveBookingResponseModel : ErrorResponseModel
    {

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("datum")]
        public string Date { get; set; }
        /// <summary>
        /// TimeBookingController uses this text as the info text of the new LastBooking.
        /// </summary>
        [JsonProperty("Text")]
        public string Message { get; set; }

        [JsonProperty("Von")]
        public string TimeFrom { get; set; }

        [JsonProperty("Bis")]
        public string TimeUntil { get; set; }

        [JsonProperty("VonAbw")]
        public string TimeAbsenceFrom { get; set; }

        [JsonProperty("BisAbw")]
        public string TimeAbsenceUntil { get; set; }
    }
}
