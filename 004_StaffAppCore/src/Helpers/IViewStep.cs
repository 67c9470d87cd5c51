/*
 * Each step in a chain gives a Page, picks the following step from AppState, and can be destroyed.
 */
using StaffApp.Core.Store;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers
{
    public interface IViewStep
    {
        Page GetPage();

        IViewStep Next(AppState appState);

        void Destroy();
    }
}
