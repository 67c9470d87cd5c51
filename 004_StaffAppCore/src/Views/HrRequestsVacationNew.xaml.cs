/*
 * Code-behind for a Xamarin.Forms page whose content is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HrRequestVacationNew : ContentPage
    {
        public HrRequestVacationNew()
        {
            // Builds the XAML-defined controls; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
