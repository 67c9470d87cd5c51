/*
 * One entry of an expense picture row: value, type, default value, label text, name and required
 * marker, all kept as strings; every key except "value" is capitalized.
 */
using System;
using Newtonsoft.Json;

namespace StaffApp.Models.Expense
{
    public class ExpensePictureItemEntryModel
    {
        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("Type")]
        public string Type { get; set; }

        [JsonProperty("DefaultValue")]
        public string DefaultValue { get; set; }

        [JsonProperty("LabelText")]
        public string LabelText { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Required")]
        public string Required { get; set; }
    }
}
