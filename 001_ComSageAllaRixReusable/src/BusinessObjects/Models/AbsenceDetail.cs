/*
 * Absence detail row: a kind and a user string on top of title and subtitle.
 */
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.BusinessObjects.Models
{
	public class AbsenceDetail : ToDoItemDetail
	{
		[JsonProperty("art")]
		public string Kind { get; set; }

		[JsonProperty("benutzer")]
		public string User { get; set; }
	}
}
