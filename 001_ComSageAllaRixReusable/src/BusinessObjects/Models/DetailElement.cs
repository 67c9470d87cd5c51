using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.BusinessObjects.Models
{
	/// <summary>
	/// One raw detail line from the back end. The factory turns these into display DetailElements.
	/// </summary>
	public class DetailElement
	{
		[JsonProperty("Title")]
		public string Title { get; set; }

		[JsonProperty("Icon")]
		public string Icon { get; set; }

		[JsonProperty("Type")]
		public string Type { get; set; }

		[JsonProperty("Zeile1")]
		public string LineOne { get; set; }

		[JsonProperty("Zeile2")]
		public string LineTwo { get; set; }
	}
}
