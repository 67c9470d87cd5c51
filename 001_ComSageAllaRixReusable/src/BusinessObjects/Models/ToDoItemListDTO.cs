/*
 * List response: the to-do items array plus the members inherited from ErrorResponseModel.
 */
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.BusinessObjects.Models
{
    public class ToDoItemListDTO : ErrorResponseModel
    {
		[JsonProperty("items")]
		public ToDoItemDTO[] ToDoItems { get; set; }
	}
}
