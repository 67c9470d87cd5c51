/*
 * Request parameters for a booking action. The action, absence code and gps values go as strings
 * under their JsonProperty keys, beside Type and Session.
 */
using System;
using Newtonsoft.Json;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;

namespace StaffApp.Models.TimeBooking
{   
    public class TimeBookingUriParameter : IHttpParameter
    {
        public string Type { get; set; }
        public string Session { get; set; }
        [JsonProperty("aktion")]
        public string Action { get; set; }
        [JsonProperty("abw")]
        public string Absence { get; set; }
        [JsonProperty("gps")]
        public string Gps { get; set; }
    }
}
