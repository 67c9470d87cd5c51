/*
 * Reply carrying a list of InputfieldModel entries under "eingabefelder".
 */
using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models.Expense
{
    public class ExpenseSubFieldsResponseModel : ErrorResponseModel
    {
        [JsonProperty("eingabefelder")]
        public List<InputfieldModel> Fields { get; set; }
    }
}
