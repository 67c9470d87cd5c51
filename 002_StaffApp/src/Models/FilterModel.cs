using Newtonsoft.Json;

namespace StaffApp.Models
{
	/// <summary>
	/// A single filter condition: field, operator, value and link type.
	/// </summary>
	public class FilterModel
	{
		/// <summary>
		/// Field to compare with
		/// </summary>
		[JsonProperty("field")]
		public string Field { get; set; }

		/// <summary>
		/// Operator to use for (db) comparison
		/// </summary>
		[JsonProperty("operator")]
		public string Operator { get; set; }

		/// <summary>
		/// Link type to use for (db) comparison
		/// </summary>
		[JsonProperty("link")]
		public string Link { get; set; }

		/// <summary>
		/// Value to filter with
		/// </summary>
		[JsonProperty("value")]
		public string Value { get; set; }
	}
}
