/*
 * JSON model for encryption parameters; the "nounce" key keeps the server's spelling and maps to
 * Nonce.
 */
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.SessionManagement.Models
{
    public class EncryptionData
    {
        [JsonProperty("nounce")]
        public string Nonce { get; set; }

        [JsonProperty("salt")]
        public string Salt { get; set; }

        [JsonProperty("index")]
        public int Index { get; set; }
    }
}
