/*
 * Code-behind for a compiled-XAML Xamarin.Forms page that has no logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HrRequestVacationDetail : ContentPage
    {
        public HrRequestVacationDetail()
        {
            // Builds the controls declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
