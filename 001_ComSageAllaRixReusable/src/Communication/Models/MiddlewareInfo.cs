/*
 * Shape of the middleware info response. It maps hyphenated JSON keys to Version values and turns
 * string flags into booleans through StringToBoolConverter.
 */
namespace Com.Sage.AllaRix.Reusable.Communication.Models
{
    using global::System;
    using Com.Sage.AllaRix.Reusable.Converter;
    using Newtonsoft.Json;

    public class MiddlewareInfo
    {
        [JsonProperty("Middleware-Version")]
        public Version MiddlewareVersion { get; set; }

        [JsonProperty("NORTAFEN-Version")]
        public Version NORTAFENVersion { get; set; }

        [JsonProperty("Progress-Version")]
        public Version ProgressVersion { get; set; }

        [JsonProperty("SAML_active")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool IsSamlActive { get; set; }

        /// <summary>
        /// Stays true when the response leaves out the key, because the initializer is overwritten
        /// only by a value that is present.
        /// </summary>
        [JsonProperty("SetUpComplete")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool IsSetupComplete { get; set; } = true;
    }
}
