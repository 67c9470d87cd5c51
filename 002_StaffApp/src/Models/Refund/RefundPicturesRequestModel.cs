/*
 * Body sent with refund pictures: user, session, id and the picture item, with ReturnAsJson
 * written under "returnAsJson" just as ExpenseRequestModel does.
 */
using Newtonsoft.Json;

namespace StaffApp.Models.Refund
{
    public class RefundPicturesRequestModel
    {
        [JsonProperty("user")]
        public string User { get; set; }

        [JsonProperty("session")]
        public string Session { get; set; }

        [JsonProperty("item")]
        public RefundPicturesItem Item { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("returnAsJson")]
        public bool ReturnAsJson { get; set; }
    }
}
