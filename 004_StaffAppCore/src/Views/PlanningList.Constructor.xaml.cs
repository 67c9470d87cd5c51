using StaffApp.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanningList : ContentView
    {
        /// <summary>
        /// The view is built in code (InitializeComponent in PlanningList.xaml.cs); this constructor only calls it.
        /// </summary>
        public PlanningList()
        {
            InitializeComponent();
        }
    }
}
