/*
 * Code-behind for a XAML-defined content view, with the markup compiled at build time.
 */
using StaffApp.Core.ViewModels;
using StaffApp.Core.ViewModels.Nfc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views.Nfc
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NfcStopRegistration : ContentView
    {
        public NfcStopRegistration()
        {
            // Builds the view's controls from its XAML; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
