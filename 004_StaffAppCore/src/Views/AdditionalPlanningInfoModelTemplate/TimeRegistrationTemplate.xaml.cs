/*
 * Code-behind for a Xamarin.Forms view whose layout lives in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views.AdditionalPlanningInfoModelTemplate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeRegistrationTemplate : ContentView
    {
        public TimeRegistrationTemplate()
        {
            // Creates the controls declared in XAML; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
