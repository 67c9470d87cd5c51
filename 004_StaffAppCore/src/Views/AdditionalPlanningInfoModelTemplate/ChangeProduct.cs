/*
 * Xamarin.Forms page whose layout comes from its XAML file, compiled at build time.
 */
namespace StaffApp.Core.Views.AdditionalPlanningInfoModelTemplate
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeProduct : ContentPage
    {
        public ChangeProduct()
        {
            // Builds the XAML-declared controls, so they exist only after this call.
            this.InitializeComponent();
        }
    }
}
