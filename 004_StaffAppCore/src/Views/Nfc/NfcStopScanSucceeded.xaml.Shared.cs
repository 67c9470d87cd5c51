/*
 * Code-behind for a XAML-compiled content view that only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views.Nfc
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NfcStopScanSucceeded : ContentView
    {
        public NfcStopScanSucceeded()
        {
            InitializeComponent ();
        }
    }
}
