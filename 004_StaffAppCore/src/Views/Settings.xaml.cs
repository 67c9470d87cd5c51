/*
 * Code-behind that only loads the settings page's compiled XAML layout.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;


namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Settings
    {
        public Settings()
        {
            InitializeComponent();
        }
    }
}
