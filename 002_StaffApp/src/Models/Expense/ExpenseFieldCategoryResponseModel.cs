/*
 * Reply listing expense categories as ExpenseFieldCategoryModel entries, read from the capitalized
 * "Kategorien" key on top of the ErrorResponseModel members.
 */
using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models.Expense
{
    public class ExpenseFieldCategoryResponseModel : ErrorResponseModel
    {
        [JsonProperty("Kategorien")]
        public List<ExpenseFieldCategoryModel> Categories { get; set; }
    }
}
