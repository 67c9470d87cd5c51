namespace StaffApp.Models
{
	using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
	using Newtonsoft.Json;

	/// <summary>
	/// Two header lines, each with a field, a label and a display value. Error fields come from
	/// ErrorResponseModel.
	/// </summary>
	public class HeaderFieldsModel : ErrorResponseModel
	{
		/// <summary>
		/// Gets or sets the first header field value
		/// </summary>
		[JsonProperty("Line1_Field")]
		public string FirstLineField { get; set; }

		/// <summary>
		/// Gets or sets the second header field value
		/// </summary>
		[JsonProperty("Line2_Field")]
		public string SecondLineField { get; set; }

		/// <summary>
		/// Gets or sets the first header label
		/// </summary>
		[JsonProperty("Line1_Label")]
		public string FirstLineLabel { get; set; }

		/// <summary>
		/// Gets or sets the second header label
		/// </summary>
		[JsonProperty("Line2_Label")]
		public string SecondLineLabel { get; set; }

		/// <summary>
		/// Gets or sets the first header display value
		/// </summary>
		[JsonProperty("Line1_Value")]
		public string FirstLineValue { get; set; }

		/// <summary>
		/// Gets or sets the second header display value
		/// </summary>
		[JsonProperty("Line2_Value")]
		public string SecondLineValue { get; set; }
	}
}
