/*
 * Reply that adds only an id to the ErrorResponseModel members.
 */
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models.Expense
{
    public class ExpenseResponseModel : ErrorResponseModel
    {
        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
