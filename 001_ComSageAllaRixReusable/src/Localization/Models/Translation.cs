/*
 * One label from the middleware, mapping the JSON fields labelId, text and language to Id, Text
 * and Language.
 */
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.Localization.Models
{
    public class Translation
    {
        [JsonProperty("labelId")]
        public int Id { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

    }
}
