/*
 * Describes the user's last activity booking as returned by the server: status, date, from and to
 * times, the kst, project and paket values and five additional fields, all as strings. A flag
 * tells whether the booking can be closed, and its own error and message texts sit beside the
 * error fields inherited from ErrorResponseModel.
 */
namespace StaffApp.Models.ActivityRecording
{
    using Newtonsoft.Json;
    using Com.Sage.AllaRix.Reusable.Converter;
    using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;

    public class ActivityRecordingLastBookingResponseModel : ErrorResponseModel
    {
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("datum")]
        public string Datum { get; set; }
        /// <summary>
        /// The server sends this flag as a string; StringToBoolConverter turns it into
        /// StopPossible.
        /// </summary>
        [JsonProperty("abschluss_moeglich")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool StopPossible { get; set; }
        [JsonProperty("von")]
        public string TimeFrom { get; set; }
        [JsonProperty("bis")]
        public string TimeTo { get; set; }
        [JsonProperty("kst")]
        public string Kostenstelle { get; set; }
        [JsonProperty("projekt")]
        public string Project { get; set; }
        [JsonProperty("paket")]
        public string Paket { get; set; }
        [JsonProperty("zusatz")]
        public string Addition { get; set; }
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
        /// <summary>
        /// Declared with their own keys "error" and "message", next to whatever ErrorResponseModel
        /// provides.
        /// </summary>
        [JsonProperty("error")]
        public string Error { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
