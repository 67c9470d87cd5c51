/*
 * Xamarin.Forms page whose whole UI comes from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtraTask_ChooseNewOrExisting : ContentPage
    {
        public ExtraTask_ChooseNewOrExisting()
        {
            // Builds the controls declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
