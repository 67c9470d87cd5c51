/*
 * Payload of one arrive or leave booking as Json.NET serializes it, nested under "data" in
 * ArriveLeaveBookingRequestModel.
 */
using Com.Sage.AllaRix.Reusable.Converter;
using System;
using Newtonsoft.Json;

namespace StaffApp.TimeBooking.Model
{
    public class ArriveLeaveBookingModel
    {
        [JsonProperty("session")]
        public string Session { get; set; }

        [JsonProperty("aktion")]
        public string Action { get; set; }

        /// <summary>
        /// Date and Time read the device clock on every access, so the values sent are those at
        /// serialization, not at construction.
        /// </summary>
        [JsonProperty("datum")]
        public string Date { get => DateTime.Now.ToString("yyyy-MM-dd"); }

        [JsonProperty("uhrzeit")]
        public string Time { get => DateTime.Now.ToString("HH\\:mm"); }

        /// <summary>
        /// Defaults to an empty string, so a booking without a reason sends "" rather than null.
        /// </summary>
        [JsonProperty("abw")]
        public string Reason { get; set; } = "";

        [JsonProperty("gps")]
        public string Gps { get;  set; }
    }
}
