using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.BusinessObjects;
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.Interfaces
{ 
    /// <summary>
    /// Interface containing methods and properties necessary to work with the different todo item types.
    /// </summary>
    public interface ITodoItem
    {
        [JsonProperty(JsonConstants.todoItemType)]
        string TodoItemType { get; set; }

        /// <summary>
        /// Wraps different types of todoitems inside a ToDoItem-Model.
        /// </summary>
        /// <returns></returns>
        BusinessObjects.ToDoItem MapToTodoItem();
    }
}
