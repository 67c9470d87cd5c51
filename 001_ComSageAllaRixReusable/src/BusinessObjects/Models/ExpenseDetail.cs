/*
 * Expense detail row on top of a document detail. The dokart string becomes a WebContentType
 * through its converter. Amount and currency stay as raw strings, with no parsing.
 */
using Com.Sage.AllaRix.Reusable.Converter;
using Com.Sage.AllaRix.Reusable.Enums;
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.BusinessObjects.Models
{
    public class ExpenseDetail : DocumentDetail
	{
		[JsonProperty("dokart")]
		[JsonConverter(typeof(StringToWebContentTypeConverter))]
		public WebContentType ContentType { get; set; }

		[JsonProperty("text")]
		public string Text { get; set; }

		[JsonProperty("bemerkung")]
		public string Note { get; set; }

		[JsonProperty("betrag")]
		public string Amount { get; set; }

		[JsonProperty("waehrung")]
		public string Currency { get; set; }
	}
}
