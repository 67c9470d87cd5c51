/*
 * Describes one input field as the server sends it in JSON: its name, label, type and format,
 * display flags, lookup settings and the choices it offers. FieldsOfKMBookResponseModel holds a
 * list of these, and the retrenchment and travel field responses hold arrays of them.
 */
using System;

using Newtonsoft.Json;

namespace StaffApp.Models
{
    public class InputfieldModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("label")]
        public string Label { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("format")]
        public string Format { get; set; }
        /// <summary>
        /// Tax is bound to the JSON key "prozvst". The C# name does not match the key, so search by
        /// the key when tracing server output.
        /// </summary>
        [JsonProperty("prozvst")]
        public string Tax { get; set; }
        [JsonProperty("initial")]
        public string Initial { get; set; }
        [JsonProperty("userref")]
        public string Userref { get; set; }
        /// <summary>
        /// Hidden, Readonly and Required are typed as strings, not bools, so each caller has to
        /// interpret the server's text itself.
        /// </summary>
        [JsonProperty("hidden")]
        public string Hidden { get; set; }
        [JsonProperty("readonly")]
        public string Readonly { get; set; }
        [JsonProperty("pflicht")]
        public string Required { get; set; }
        [JsonProperty("refpruef")]
        public string ReferenceCheck { get; set; }
        [JsonProperty("object")]
        public string Object { get; set; }
        [JsonProperty("method")]
        public string Method { get; set; }
        [JsonProperty("referenz")]
        public string Reference { get; set; }
        [JsonProperty("typeahead")]
        public string Typeahead { get; set; }
        /// <summary>
        /// This nested object is read into DataModel and stays null when the key is absent.
        /// </summary>
        [JsonProperty("data")]
        public DataModel Data { get; set; }
        /// <summary>
        /// Values, Labels and Filter are arrays that stay null when their keys are missing from the
        /// JSON.
        /// </summary>
        [JsonProperty("values")]
        public string[] Values { get; set; }
        [JsonProperty("labels")]
        public string[] Labels { get; set; }
        [JsonProperty("filter")]
        public string[] Filter { get; set; }
        [JsonProperty("value")]
        public string Value { get; set; }
        [JsonProperty("DefaultValue")]
        public string DefaultValue { get; set; }
    }
}
