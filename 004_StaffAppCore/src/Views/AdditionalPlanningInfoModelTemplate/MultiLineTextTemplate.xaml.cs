/*
 * Code-behind for a XAML view template, its markup compiled ahead of runtime.
 */
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views.AdditionalPlanningInfoModelTemplate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiLineTextTemplate
    {
        public MultiLineTextTemplate()
        {
            // Builds the XAML-defined layout; named elements are unavailable before this.
            InitializeComponent();
        }
    }
}
