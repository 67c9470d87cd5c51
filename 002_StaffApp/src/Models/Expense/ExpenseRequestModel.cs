/*
 * Body sent with an ExpenseItem: user, session, id and the item itself, plus a ReturnAsJson flag
 * written under "returnAsJson".
 */
using Newtonsoft.Json;

namespace StaffApp.Models.Expense
{
    public class ExpenseRequestModel
    {
        [JsonProperty("user")]
        public string User { get; set; }

        [JsonProperty("session")]
        public string Session { get; set; }

        [JsonProperty("item")]
        public ExpenseItem Item { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("returnAsJson")]
        public bool ReturnAsJson { get; set; }
    }
}
