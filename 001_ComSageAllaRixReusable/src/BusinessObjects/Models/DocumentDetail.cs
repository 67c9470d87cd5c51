/*
 * Document detail row: a document number added to title and subtitle.
 */
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.BusinessObjects.Models
{
	public class DocumentDetail : ToDoItemDetail
	{
		[JsonProperty("doknr")]
		public string DocumentNr { get; set; }
	}
}
