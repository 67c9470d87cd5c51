/*
 * A Xamarin.Forms content view whose layout is defined in compiled XAML and only loaded here.
 */
namespace StaffApp.Core.Views.AdditionalPlanningInfoModelTemplate {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PictureTemplate : ContentView {

        public PictureTemplate() {
            // Builds the XAML-declared child elements; without this call the view renders empty.
            this.InitializeComponent();
        }
    }
}
