/*
 * Code-behind for a XAML content view whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HrRequests : ContentView
    {
        public HrRequests()
        {
            // Builds the elements declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
