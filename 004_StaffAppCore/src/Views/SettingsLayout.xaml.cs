/*
 * Code-behind for a second settings page, likewise built entirely from compiled XAML markup.
 */
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsLayout : ContentPage
    {
        public SettingsLayout()
        {
            // Loads the controls declared in the XAML; without this call the page shows none of
            // them.
            InitializeComponent();
        }
    }
}
