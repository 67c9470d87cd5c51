/*
 * A Xamarin.Forms content view whose layout is defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HrDocuments : ContentView
    {
        public HrDocuments()
        {
            // Without this call the XAML-defined content is never built.
            InitializeComponent();
        }
    }
}
