using System; 
using System.Threading.Tasks; 

namespace Com.Sage.AllaRix.Reusable.ExtensionMethods
{
    public static class TaskCallExtensions
    {
        /// <summary>
        /// Generic comfort method on top of Task to execute Tasks in an async CurrentThread mode 
        /// (Needed especially for unit and component tests)
        /// </summary>
        /// <param name="asyncFunctionToExecute">An  Async function like AsyncFunction().</param>
        public static void ExecuteSync(this Action asyncFunctionToExecute)
        {
            var task = new Task(asyncFunctionToExecute);
            task.Start();
            task.Wait();
        }
    }
}
