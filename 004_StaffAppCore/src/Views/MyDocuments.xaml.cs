/*
 * Xamarin.Forms page whose only code builds the controls declared in its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyDocuments : ContentPage
    {
        public MyDocuments()
        {
            InitializeComponent();
        }
    }
}
