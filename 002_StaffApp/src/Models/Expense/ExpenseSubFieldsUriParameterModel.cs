/*
 * Parameters for fetching the sub-fields of one expense type, narrowed by country and date; all
 * three are strings and carry explicit JSON names.
 */
using System;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Newtonsoft.Json;

namespace StaffApp.Models.Expense
{
    public class ExpenseSubFieldsUriParameterModel : IHttpParameter
    {
        public string Type { get; set; }
        public string Session { get; set; }
        [JsonProperty("expenseType")]
        public string ExpenseType { get; set; }
        [JsonProperty("country")]
        public string Country { get; set; }
        [JsonProperty("date")]
        public string Date { get; set; }
    }
}
