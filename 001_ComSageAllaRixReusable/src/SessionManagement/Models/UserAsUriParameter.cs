/*
 * Request parameter naming a user; Type always returns null, while Session is settable and only
 * User carries a JSON name.
 */
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.SessionManagement.Models
{
    public class UserAsUriParameter : IHttpParameter
    {
        public string Type => null;

        public string Session { get; set; }

        [JsonProperty("user")]
        public string User { get; set; }
    }
}
