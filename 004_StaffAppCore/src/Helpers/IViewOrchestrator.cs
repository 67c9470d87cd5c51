/*
 * Advances the view flow from the given AppState and returns nothing.
 */
using StaffApp.Core.Store;

namespace StaffApp.Core.Helpers
{
    public interface IViewOrchestrator
    {
        void Next(AppState appState);
    }
}
