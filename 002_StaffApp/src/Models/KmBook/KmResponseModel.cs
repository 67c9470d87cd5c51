/*
 * Reply whose only added value, DrivenKilimeters, is a string read from "kmalt".
 */
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models.KmBook
{
    public class KmResponseModel : ErrorResponseModel
    {
        [JsonProperty("kmalt")]
        public string DrivenKilimeters { get; set; }
    }
}
