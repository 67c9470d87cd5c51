/*
 * Code-behind for a content view whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views.AdditionalPlanningInfoModelTemplate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignatureOverviewTemplate : ContentView
    {
        public SignatureOverviewTemplate()
        {
            // Loads the controls declared in the markup.
            InitializeComponent();
        }
    }
}
