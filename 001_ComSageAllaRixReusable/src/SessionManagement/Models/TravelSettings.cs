/*
 * Each of the five status strings is expected to hold one of the four option constants. Every
 * status starts as hiddenOption, so a key absent from the JSON leaves that feature hidden. Values
 * are not checked against the constants, so any other string is kept as received.
 */
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.SessionManagement.Models
{
    public class TravelSettings : ErrorResponseModel
    {
        public const string showOption = "show";
        public const string hiddenOption = "hidden";
        public const string askOption = "ask";
        public const string requiredOption = "required";

        [JsonProperty("TripTimes")]
        public string TripTimesStatus { get; set; } = hiddenOption;

        [JsonProperty("Expenses")]
        public string ExpensesStatus { get; set; } = hiddenOption;

        [JsonProperty("KMBook")]
        public string KMBookStatus { get; set; } = hiddenOption;

        [JsonProperty("Accounting")]
        public string AccountingStatus { get; set; } = hiddenOption;

        [JsonProperty("Retrenchment")]
        public string RetrenchmentStatus { get; set; } = hiddenOption;
    }
}
