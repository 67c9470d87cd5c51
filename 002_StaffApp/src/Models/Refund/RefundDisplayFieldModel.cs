/*
 * Describes one field as sent in JSON, with its value, label, name, type, default, length limit
 * and picklist source, each bound by JsonProperty.
 */
using System;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Newtonsoft.Json;

namespace StaffApp.Models.Refund
{
    public class RefundDisplayFieldModel
    {
        [JsonProperty("value")]
        public String Value { get; set; }
        [JsonProperty("Type")]
        public String Type { get; set; }
        [JsonProperty("DefaultValue")]
        public String DefaultValue { get; set; }
        [JsonProperty("LabelText")]
        public String LabelText { get; set; }
        [JsonProperty("Name")]
        public String Name { get; set; }
        /// <summary>
        /// Required is a string, not a Boolean, so callers compare its text themselves.
        /// </summary>
        [JsonProperty("Required")]
        public String Required { get; set; }
        [JsonProperty("MaxLength")]
        public Int32 MaxLength { get; set; }
        [JsonProperty("PicklistURL")]
        public String PicklistUrl { get; set; }
        [JsonProperty("PicklistURLParameters")]
        public String PicklistUrlParameters { get; set; }
        [JsonProperty("displayValue")]
        public String DisplayValue { get; set; }
        /// <summary>
        /// TimeStamp is nullable, so a JSON null or a missing key leaves it null instead of
        /// failing.
        /// </summary>
        [JsonProperty("timestamp")]
        public Int64? TimeStamp { get; set; }
    }
}
