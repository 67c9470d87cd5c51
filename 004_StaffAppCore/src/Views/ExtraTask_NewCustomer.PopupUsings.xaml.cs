using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Extensions;
using StaffApp.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtraTask_NewCustomer : ContentPage
    {
    }
}
