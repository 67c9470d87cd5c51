/*
 * A Xamarin.Forms content view whose layout comes entirely from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace  StaffApp.Core.Views.AdditionalPlanningInfoModelTemplate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextTemplate: ContentView
    {
        public TextTemplate()
        {
            // Creates the elements declared in the XAML, so it must run before they are used.
            InitializeComponent();
        }
    }
}
