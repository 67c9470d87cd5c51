namespace StaffApp.Models
{
	using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
	using Newtonsoft.Json;

	/// <summary>
	/// Response carrying a status message along with the error fields.
	/// </summary>
	public class IdResponseModel : ErrorResponseModel
	{
		/// <summary>
		/// Status message about the result of the operation
		/// </summary>
		[JsonProperty("message")]
		public string Message { get; set; }
	}
}
