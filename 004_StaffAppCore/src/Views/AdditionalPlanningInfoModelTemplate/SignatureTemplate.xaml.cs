/*
 * Code-behind for a content view with build-time compiled XAML and no logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views.AdditionalPlanningInfoModelTemplate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignatureTemplate : ContentView
    {
        public SignatureTemplate()
        {
            // Named XAML elements are set only after this call.
            InitializeComponent();
        }
    }
}
