/*
 * Contract for awaiting a supplied async action while the UI is blocked.
 */
using System;
using System.Threading.Tasks;

namespace StaffApp.Core.Helpers
{
    public interface IPopupBlockUIHandler
    {
        Task BlockUiWhileExecuting(Func<Task> asyncAction);
    }
}
