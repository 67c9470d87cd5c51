/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views.Nfc
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NfcStartRegistration : ContentView
    {
        public NfcStartRegistration ()
        {
            // Builds the elements declared in the paired XAML; without this call the view stays
            // empty.
            InitializeComponent ();
        }
    }
}
