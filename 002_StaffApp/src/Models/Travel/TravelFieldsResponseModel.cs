/*
 * Response listing travel input fields: a date string from "extrafields_date", an array name and
 * an array of InputfieldModel entries from "eingabefelder".
 */
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models.Travel
{
    public class TravelFieldsResponseModel : ErrorResponseModel
    {
        [JsonProperty("extrafields_date")]
        public string ExtrafieldsDate { get; set; }

        [JsonProperty("arrayname")]
        public string Arrayname { get; set; }

        [JsonProperty("eingabefelder")]
        public InputfieldModel[] EntryFields { get; set; }
    }
}
