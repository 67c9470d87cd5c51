/*
 * Code-behind for a Xamarin.Forms view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views.Nfc
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NfcRegistrationProblem : ContentView
    {
        public NfcRegistrationProblem()
        {
            // Builds the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
