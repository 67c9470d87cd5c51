/*
 * Pairs a settable bindable view with a read-only Xamarin.Forms Page.
 */
using Xamarin.Forms;

namespace StaffApp.Core.Helpers
{
    public interface IHasView
    {
        BindableObject View { get; set; }
        Page Page { get; }
    }
}
