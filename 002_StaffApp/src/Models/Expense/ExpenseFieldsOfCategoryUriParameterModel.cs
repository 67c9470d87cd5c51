/*
 * Parameters for asking for the fields of an expense category, narrowed by country and date, both
 * passed as strings next to Type and Session.
 */
using System;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Newtonsoft.Json;

namespace StaffApp.Models.Expense
{
    public class ExpenseFieldsOfCategoryUriParameterModel : IHttpParameter
    {
        public string Type { get; set; }
        public string Session { get; set; }
        [JsonProperty("country")]
        public string Country { get; set; }
        [JsonProperty("date")]
        public string Date { get; set; }
    }
}
