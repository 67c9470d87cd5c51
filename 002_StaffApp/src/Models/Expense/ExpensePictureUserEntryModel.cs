/*
 * Pairs a user and id with the ExpensePictureItemModel holding that item's picture rows.
 */
using Newtonsoft.Json;

namespace StaffApp.Models.Expense
{
    public class ExpensePictureUserEntryModel
    {
        [JsonProperty("user")]
        public string User { get; set; }
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("item")]
        public ExpensePictureItemModel Item { get; set; }
    }
}
