/*
 * Parameters for an expense projects request; the only extra value is a free string sent under
 * "param".
 */
using System;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Newtonsoft.Json;

namespace StaffApp.Models.Expense
{
    public class ExpenseProjectsUriParameterModel : IHttpParameter
    {
        public string Type { get; set; }
        public string Session { get; set; }
        [JsonProperty("param")]
        public string Param { get; set; }
    }
}
