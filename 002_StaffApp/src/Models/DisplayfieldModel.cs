using Com.Sage.AllaRix.Reusable.Converter;
using Newtonsoft.Json;

namespace StaffApp.Models
{
	/// <summary>
	/// Model of one element
	/// </summary>
	public class DisplayfieldModel
	{
		/// <summary>
		/// Gets or sets the value from the database
		/// </summary>
		[JsonProperty("value")]
		public string Value { get; set; }

		/// <summary>
		/// Gets or sets the type (for example text or number)
		/// </summary>
		[JsonProperty("Type")]
		public string Type { get; set; }

		/// <summary>
		/// Gets or sets the default value
		/// </summary>
		[JsonProperty("DefaultValue")]
		public string DefaultValue { get; set; }

		/// <summary>
		/// Gets or sets the title for the element
		/// </summary>
		[JsonProperty("LabelText")]
		public string LabelText { get; set; }

		/// <summary>
		/// Gets or sets the name of the element
		/// </summary>
		[JsonProperty("Name")]
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this element is required
		/// </summary>
		[JsonProperty("Required")]
		[JsonConverter(typeof(StringToBoolConverter))]
		public bool Required { get; set; }

		/// <summary>
		/// Gets or sets the maximum length of the element value
		/// </summary>
		[JsonProperty("MaxLength")]
		public int MaxLength { get; set; }

		/// <summary>
		/// Gets or sets the URL to fetch a drop down list
		/// </summary>
		[JsonProperty("PicklistURL")]
		public string PicklistUrl { get; set; }

		/// <summary>
		/// Gets or sets the URL parameters if a drop down list must be fetched
		/// </summary>
		[JsonProperty("PicklistURLParameters")]
		public string PicklistUrlParameters { get; set; }

		/// <summary>
		/// Gets or sets the string to be displayed
		/// </summary>
		[JsonProperty("displayValue")]
		public string DisplayValue { get; set; }

		/// <summary>
		/// Gets or sets the current timestamp
		/// </summary>
		[JsonProperty("timestamp")]
		public long? TimeStamp { get; set; }

	}
}
