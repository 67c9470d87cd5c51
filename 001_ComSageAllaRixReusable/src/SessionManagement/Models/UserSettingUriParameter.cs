/*
 * Internal request parameter holding a session and a Firebase id serialized as "firebaseid"; Type
 * always returns null.
 */
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.SessionManagement.Models
{
    internal class UserSettingUriParameter : IHttpParameter
    {
        public string Type => null;

        public string Session { get; set; }

        [JsonProperty("firebaseid")]
        public string FirebaseId { get; set; }
    }
}
