/*
 * Body sent with an expense id: user, session, the id and a Forward flag, each written under the
 * JSON key named in its attribute.
 */
using Newtonsoft.Json;

namespace StaffApp.Models.Expense
{
    public class ExpenseForwardRequestModel
    {
        [JsonProperty("user")]
        public string User { get; set; }

        [JsonProperty("session")]
        public string Session { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("weiterleiten")]
        public bool Forward { get; set; }
    }
}
