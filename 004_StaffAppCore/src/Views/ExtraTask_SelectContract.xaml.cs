/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace StaffApp.Core.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtraTask_SelectContract : ContentPage {
        public ExtraTask_SelectContract() {
            // Builds the controls declared in the XAML, so it must run before they are used.
            InitializeComponent();
        }
    }
}
