using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.BusinessObjects.Models
{
	/// <summary>
	/// The factory reads only the first entry. Lines four and five are label and value pairs.
	/// </summary>
	public class DetailInfo
	{
		[JsonProperty("Zeile2")]
		public string LineTwo { get; set; }

		[JsonProperty("Zeile3")]
		public string LineThree { get; set; }

		[JsonProperty("Zeile4_Value")]
		public string LineFourValue { get; set; }

		[JsonProperty("Zeile4_Label")]
		public string LineFourLabel { get; set; }

		[JsonProperty("Zeile5_Value")]
		public string LineFiveValue { get; set; }

		[JsonProperty("Zeile5_Label")]
		public string LineFiveLabel { get; set; }
	}
}
