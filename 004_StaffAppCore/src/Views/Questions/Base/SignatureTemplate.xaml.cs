/*
 * Xamarin.Forms page whose content is defined in its matching XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views.Questions.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignatureTemplate : ContentPage
    {
        public SignatureTemplate()
        {
            // Builds the XAML-defined elements; must run before any are accessed.
            InitializeComponent();
        }
    }
}
