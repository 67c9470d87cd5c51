/*
 * Envelope posted to time/create, with the booking under "data" and the session repeated under
 * "rowid".
 */
using Newtonsoft.Json;
using Com.Sage.AllaRix.Reusable.Converter;

namespace StaffApp.TimeBooking.Model
{
    public class ArriveLeaveBookingRequestModel
    {
        [JsonProperty("data")]
        public ArriveLeaveBookingModel Data { get; set; }

        [JsonProperty("rowid")]
        public string Session { get; set; }
    }
}
