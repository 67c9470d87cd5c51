using Newtonsoft.Json;

namespace StaffApp.Models
{
	/// <summary>
	/// Request body that carries user, session and target id.
	/// </summary>
	public class IdRequestBody
	{
		/// <summary>
		/// Description of the session 
		/// </summary>
		[JsonProperty("user")]
		public string User { get; set; }

		/// <summary>
		/// Session description
		/// </summary>
		[JsonProperty("session")]
		public string Session { get; set; }

		/// <summary>
		/// Id of the element that should be deleted
		/// </summary>
		[JsonProperty("id")]
		public string Id { get; set; }

		/// <summary>
		/// Signal if request should return a JSON response or to url redirect 
		/// </summary>
		[JsonProperty("returnAsJson")]
		public bool ReturnAsJson { get; set; }
	}
}
