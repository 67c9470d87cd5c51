/*
 * Popup page whose compiled XAML markup supplies its content, loaded by its constructor.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusyPopupPage : PopupPage
    {
        public BusyPopupPage()
        {
            // Creates the XAML-declared controls so the page has content before being shown.
            InitializeComponent();
        }
    }
}
