/*
 * Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InternalTask : ContentPage
    {
        public InternalTask()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
