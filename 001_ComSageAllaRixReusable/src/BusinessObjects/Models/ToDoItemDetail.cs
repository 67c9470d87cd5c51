/*
 * Base detail row with a title and subtitle, shared by absence and document details.
 */
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.BusinessObjects.Models
{
	public class ToDoItemDetail
	{
		[JsonProperty("title")]
		public string Title { get; set; }

		[JsonProperty("subtitle")]
		public string Subtitle { get; set; }
	}
}
