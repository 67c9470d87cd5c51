/*
 * Carries the label request's query values: the languages go out as sysLanguage and userLanguage;
 * Type and Session are always null, so they are never sent.
 */
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.Localization.Models
{
    public class LanguageUriParameter : IHttpParameter
    {
        public string Type => null;

        public string Session => null;

        [JsonProperty("sysLanguage")]
        public string SystemLanguage { get; set; }

        [JsonProperty("userLanguage")]
        public string UserLanguage { get; set; }
    }
}
