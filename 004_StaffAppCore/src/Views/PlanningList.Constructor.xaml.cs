using StaffApp.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanningList : ContentView
    {
        /// <summary>
        /// Row layout and bindings live in the XAML; this constructor only loads it.
        /// </summary>
        public PlanningList()
        {
            InitializeComponent();
        }
    }
}
