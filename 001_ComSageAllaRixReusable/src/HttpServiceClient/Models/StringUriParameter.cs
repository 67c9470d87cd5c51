/*
 * Parameter set whose non-null values WithSAGEUriParams turns into query parameters, with Type
 * sent as a content type header; Map fills it from a string dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.HttpServiceClient.Models
{
    public class StringUriParameter : IHttpParameter

    {
        public string Type { get; set; }

        public string Session { get; set; }

        [JsonProperty("tableDefinition")]
        public string TableDefinition { get; set; }

        [JsonProperty("nortafenQueryString")]
        public string NortafenQueryString { get; set; }

        [JsonProperty("method")]
        public string Method { get; set; }

        [JsonProperty("data")]
        public string Data { get; set; }

        [JsonProperty("object")]
        public string Object { get; set; }

        public void Map(IDictionary<string, string> toMapFrom)
        {

            var props = this.GetType().GetProperties();
            foreach (var prop in props)
            {
                // Keys match property names ignoring case; without a match FirstOrDefault gives a
                // pair with a null Key, which the next check skips. For example {"session": "s1"}
                // sets only Session.
                var val = toMapFrom.FirstOrDefault(x => x.Key.ToLower() == prop.Name.ToLower());
               
                if (!val.Key.IsNullOrEmpty())
                    prop.SetValue(this, val.Value);
            }
        }
    }
}
