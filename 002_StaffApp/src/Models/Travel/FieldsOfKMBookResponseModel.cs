/*
 * Response describing KM book input fields: a category, a label, an array name and the
 * InputfieldModel entries under "eingabefelder".
 */
using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models.Travel
{
    public class FieldsOfKMBookResponseModel: ErrorResponseModel
    {
        [JsonProperty("kategorie")]
        public string Category { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("arrayname")]
        public string ArrayName { get; set; }

        /// <summary>
        /// Fields is a List here, whereas the retrenchment and travel field responses use arrays.
        /// </summary>
        [JsonProperty("eingabefelder")]
        public List<InputfieldModel> Fields { get; set; }
    }
}
