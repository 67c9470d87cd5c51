/*
 * Response describing accounting input fields: the "extrafields_date" text, an array name and the
 * InputfieldModel entries, plus inherited error fields.
 */
namespace StaffApp.Models.Accounting
{
    using Newtonsoft.Json;
    using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;

    public class AccountingFieldsResponseModel : ErrorResponseModel
    {
        [JsonProperty("extrafields_date")]
        public string ExtrafieldsDate { get; set; }

        [JsonProperty("arrayname")]
        public string Arrayname { get; set; }

        [JsonProperty("eingabefelder")]
        public InputfieldModel[] Eingabefelder { get; set; }
    }
}
