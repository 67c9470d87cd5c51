/*
 * Response listing balances: each Balance carries an id, texts, background and foreground colors
 * and its value as text; the model adds a Schema string and inherited error fields.
 */
namespace StaffApp.Models.Accounting
{
    using Newtonsoft.Json;
    using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;

    public class Balance
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("text3")]
        public string Text3 { get; set; }

        [JsonProperty("bgcolor")]
        public string BackGroundColor { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("saldo")]
        public string Value { get; set; }
    }

    public class BalancesResponseModel : ErrorResponseModel
    {
        /// <summary>
        /// No JsonProperty here, so Json.NET binds it by the property name.
        /// </summary>
        public string Schema { get; set; }

        [JsonProperty("Salden")]
        public Balance[] Balances { get; set; }
    }
}
