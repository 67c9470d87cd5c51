/*
 * Parameter set for a login-settings request: only User and LoginType carry JSON names, while Type
 * and Session always return null.
 */
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.SessionManagement.Models
{
    internal class LoginSettingUriParameter : IHttpParameter
    {
        public string Type => null;

        public string Session => null;

        [JsonProperty("user")]
        public string User { get; set; }

        [JsonProperty("loginType")]
        public string LoginType { get; set; }
    }
}
