/*
 * Code-behind for a settings page whose content is declared in its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;


namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsLanguage : ContentPage
    {
        public SettingsLanguage()
        {
            // Creates the controls declared in the XAML, so it must run before they are used.
            InitializeComponent();
        }
    }
}
