using StaffApp.Core.Bookings.Common;
using Syncfusion.XForms.Buttons;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanningDetailTwoColumn : ContentView
    {
    }
}
