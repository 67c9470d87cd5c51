using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.SessionManagement.Models
{
    /// <summary>
    /// Login body; the server expects the credentials nested under a "data" object.
    /// </summary>
    public class LoginRequestBody
    {
        [JsonProperty("data")]
        public LoginData Data { get; set; }

        public class LoginData
        {
            /// <summary>
            /// Key casing differs between fields ("NORTAFENUser" and "DPWpass") and must match the
            /// server exactly.
            /// </summary>
            [JsonProperty("NORTAFENUser")]
            public string NortafenUser { get; set; }

            [JsonProperty("DPWpass")]
            public string NortafenPass { get; set; }

            [JsonProperty("DPWtype")]
            public string NortafenType { get; set; }

            [JsonProperty("FirebaseId")]
            public string FirebaseId { get; set; }
        }
    }
}
