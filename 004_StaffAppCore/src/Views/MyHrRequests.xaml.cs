/*
 * Xamarin.Forms page that adds no behavior beyond building its markup-declared controls.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyHrRequests : ContentPage
    {
        public MyHrRequests()
        {
            InitializeComponent();
        }   
    }
}
