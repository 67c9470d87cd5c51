/*
 * Code-behind for a Xamarin.Forms page compiled from XAML; it only loads the page's markup.
 */
using StaffApp.Core.Models;
using StaffApp.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtraTask_Start : ContentPage
    {
        public ExtraTask_Start()
        {
            // Creates the XAML-declared controls, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
