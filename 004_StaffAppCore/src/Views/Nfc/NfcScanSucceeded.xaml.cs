/*
 * Code-behind for a reusable XAML content view whose constructor only loads its build-compiled
 * markup.
 */
using StaffApp.Core.ViewModels.Nfc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views.Nfc
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NfcScanSucceeded : ContentView
    {
        public NfcScanSucceeded()
        {
            // Builds the elements declared in the XAML markup.
            InitializeComponent();
        }
    }
}
