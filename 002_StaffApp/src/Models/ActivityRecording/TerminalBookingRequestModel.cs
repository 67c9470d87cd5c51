/*
 * JSON body for a terminal booking: TerminalBookingRequestModel pairs a session string with a
 * TerminalBookingData under "data". The data holds the action, kind, kst, project, paket and five
 * additional values set by the caller.
 */
namespace StaffApp.Models.ActivityRecording
{
    using Newtonsoft.Json;
    using System;

    public class TerminalBookingData
    {
        [JsonProperty("aktion")]
        public string Action { get; set; }
        [JsonProperty("art")]
        public string Kind { get; set; }
        [JsonProperty("kst")]
        public string Kostenstelle { get; set; }
        [JsonProperty("zusatz1")]
        public string Addition01 { get; set; }
        [JsonProperty("zusatz2")]
        public string Addition02 { get; set; }
        [JsonProperty("zusatz3")]
        public string Addition03 { get; set; }
        [JsonProperty("zusatz4")]
        public string Addition04 { get; set; }
        [JsonProperty("zusatz5")]
        public string Addition05 { get; set; }
        [JsonProperty("paket")]
        public string Paket { get; set; }
        [JsonProperty("projekt")]
        public string Projekt { get; set; }
        /// <summary>
        /// Has no setter and reads the local clock on each access, so the date sent is the one at
        /// serialization time, not when the object was built.
        /// </summary>
        [JsonProperty("datum")]
        public string Date { get { return DateTime.Now.ToString("yyyy-MM-dd"); } }
        /// <summary>
        /// The escaped colon makes ":" a literal separator regardless of culture, giving 24-hour
        /// text such as 07:05.
        /// </summary>
        [JsonProperty("uhrzeit")]
        public string Time { get { return DateTime.Now.ToString("HH\\:mm"); } }
    }

    public class TerminalBookingRequestModel
    {
        [JsonProperty("session")]
        public string Session { get; set; }
        [JsonProperty("data")]
        public TerminalBookingData Data { get; set; }

    }
}
