/*
 * Code-behind for a Xamarin.Forms page whose layout is compiled from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using StaffApp.Core.Custom;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhonePlanningList : ContentPage
    {
        public PhonePlanningList()
        {
			// Builds the XAML controls; named elements are null until this runs.
			InitializeComponent();
		}
    }
}
