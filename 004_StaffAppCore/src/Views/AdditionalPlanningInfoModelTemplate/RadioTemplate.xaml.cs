/*
 * Content view whose layout comes from XAML compiled at build time.
 */
namespace StaffApp.Core.Views.AdditionalPlanningInfoModelTemplate
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class RadioTemplate : global::Xamarin.Forms.ContentView
    {
        
        public RadioTemplate()
        {
            // Creates the controls declared in the XAML; call it before touching them.
            this.InitializeComponent();
        }
    }
}
