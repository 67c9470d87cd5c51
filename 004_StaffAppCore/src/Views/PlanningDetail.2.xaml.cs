using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanningDetail : ContentView, INotifyPropertyChanged
    {
    }
}
