/*
 * Backs a Xamarin.Forms page whose content is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views.AdditionalPlanningInfoModelTemplate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectProduct : ContentPage
    {
        public SelectProduct()
        {
            // Builds the controls declared in the XAML, which must exist before the page uses
            // them.
            InitializeComponent();
        }
    }
}
