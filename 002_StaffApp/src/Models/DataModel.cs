using Newtonsoft.Json;

namespace StaffApp.Models
{
	/// <summary>
	/// Query description for a table. Null members are left out of the JSON.
	/// </summary>
	public class DataModel
	{
		/// <summary>
		/// Source table for the requested data model
		/// </summary>
		[JsonProperty("table", NullValueHandling = NullValueHandling.Ignore)]
		public string Table { get; set; }

		/// <summary>
		/// Fields from the database table
		/// </summary>
		[JsonProperty("fields", NullValueHandling = NullValueHandling.Ignore)]
		public string[] Fields { get; set; }

		/// <summary>
		/// Filter for the database query
		/// </summary>
		[JsonProperty("filter", NullValueHandling = NullValueHandling.Ignore)]
		public FilterModel[] Filter { get; set; }

		/// <summary>
		/// Fields used for db sort query
		/// </summary>
		[JsonProperty("sort", NullValueHandling = NullValueHandling.Ignore)]
		public string[] Sort { get; set; }
	}
}
