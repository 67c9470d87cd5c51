/*
 * Code-behind for a Xamarin.Forms page whose layout is defined in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views.AdditionalPlanningInfoModelTemplate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectProductWithLabel : ContentPage
    {
        public SelectProductWithLabel()
        {
            // Loads the page's XAML-defined controls.
            InitializeComponent();
        }
    }
}
