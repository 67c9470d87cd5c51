/*
 * Runs an async action behind a BusyPopupPage pushed on the popup stack. The finally block pops it
 * even when the action throws, and the exception still reaches the caller.
 */
using Rg.Plugins.Popup.Services;
using StaffApp.Core.Views;
using System;
using System.Threading.Tasks;

namespace StaffApp.Core.Helpers
{
    public class PopupBlockUIHandler : IPopupBlockUIHandler
    {
        public async Task BlockUiWhileExecuting(Func<Task> asyncAction)
        {
            try
            {
                await PopupNavigation.Instance.PushAsync(new BusyPopupPage());
                await asyncAction();
            }
            finally
            {
                await PopupNavigation.Instance.PopAsync();
            }
        }
    }
}
