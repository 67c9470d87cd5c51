/*
 * Backs a view whose whole layout is declared in XAML; the code only loads that markup.
 */
using StaffApp.Core.Custom;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views.Nfc 
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NfcStopRegistrationProblem : ContentView    
    {
        public NfcStopRegistrationProblem()
        {
            // Builds the elements from the paired XAML; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
