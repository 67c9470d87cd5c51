/*
 * Login settings response in which StringToBoolConverter turns the string-valued "SAML_active" and
 * "pwvergessen" fields into booleans, while SamlUri stays a plain string. It shares the
 * ErrorResponseModel base with the other response models here.
 */
using Com.Sage.AllaRix.Reusable.Converter;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.SessionManagement.Models
{
    public class LoginSetting : ErrorResponseModel
    {

        [JsonConverter(typeof(StringToBoolConverter))]
        [JsonProperty("SAML_active")]
        public bool IsSamlActive { get; set; }

        [JsonProperty("SAML_environment")]
        public string SamlUri { get; set; }

        [JsonConverter(typeof(StringToBoolConverter))]
        [JsonProperty("pwvergessen")]
        public bool IsForgotPasswordEnabled { get; set; }
    }
}
