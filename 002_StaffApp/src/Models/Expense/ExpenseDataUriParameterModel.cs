/*
 * Parameters for an expense data request: a type, a session and a collection name, where only
 * CollectionName carries an explicit JSON key.
 */
using System;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Newtonsoft.Json;

namespace StaffApp.Models.Expense
{
    public class ExpenseDataUriParameterModel : IHttpParameter
    {
        public string Type { get; set; }
        public string Session { get; set; }
        [JsonProperty("collectionName")]
        public string CollectionName { get; set; }
    }
}
