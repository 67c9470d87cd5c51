/*
 * Response with an array name and an array of InputfieldModel entries read from "eingabefelder".
 * It has the same layout as TravelFieldsResponseModel, minus that model's date string.
 */
using Com.Sage.AllaRix.Reusable.Converter;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models.Travel
{
    public class FieldsOfRetrenchmentResponseModel: ErrorResponseModel
    {
        [JsonProperty("arrayname")]
        public string Arrayname { get; set; }

        [JsonProperty("eingabefelder")]
        public InputfieldModel[] EntryFields { get; set; }
    }
}
