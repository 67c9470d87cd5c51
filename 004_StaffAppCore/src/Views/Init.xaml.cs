/*
 * Code-behind for a Xamarin.Forms page whose content comes entirely from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Views are destroyed when navigate away from this page.")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Init : ContentPage
    {
        public Init()
        {
            // Builds the controls defined in XAML, so any code touching them must run after this
            // call.
            InitializeComponent();
        }
    }
}
