/*
 * Holds the fields of a password change request and maps each one to a JSON key for Newtonsoft
 * serialization.
 */
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.SessionManagement.Models
{
    public class ChangePasswordRequestBody
    {
        [JsonProperty("user")]
        public string User { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("session")]
        public string Session { get; set; }

        /// <summary>
        /// The JSON keys differ from the property names, so OldPassword is written as passwordOld.
        /// </summary>
        [JsonProperty("passwordOld")]
        public string OldPassword { get; set; }

        [JsonProperty("passwordNew")]
        public string NewPassword { get; set; }

        [JsonProperty("passwordNewRepeat")]
        public string NewPasswordRepeat { get; set; }
    }
}
