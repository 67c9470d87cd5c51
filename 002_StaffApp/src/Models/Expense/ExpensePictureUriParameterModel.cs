/*
 * Parameters for fetching expense pictures, given by user and id besides Type and Session.
 */
using System;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Newtonsoft.Json;

namespace StaffApp.Models.Expense
{
    public class ExpensePictureUriParameterModel : IHttpParameter
    {
        public string Type { get; set; }
        public string Session { get; set; }
        [JsonProperty("user")]
        public string User { get; set; }
        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
