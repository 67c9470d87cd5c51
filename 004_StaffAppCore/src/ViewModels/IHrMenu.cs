/*
 * An HR menu entry with a name, a view-model object and a method that returns its Page.
 */
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels
{
    public interface IHrMenu
    {
        string Name { get; }
        object ViewModel { get; }
        Page GetView();
    }
}
