/*
 * Wraps one ExpenseItem together with the user and id it belongs to, as read from JSON.
 */
using Newtonsoft.Json;

namespace StaffApp.Models.Expense
{
    public class ExpenseItemsResponseModel
    {
        [JsonProperty("user")]
        public string User { get; set; }
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("item")]
        public ExpenseItem Item { get; set; }
    }
}
