/*
 * Wraps a single URI string read from the JSON key "endpoint".
 */
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.SessionManagement.Models
{
    public class Endpoint
    {
        [JsonProperty("endpoint")]
        public string Uri { get; set; }
    }
}
