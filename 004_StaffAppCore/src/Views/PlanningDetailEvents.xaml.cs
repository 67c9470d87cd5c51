using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    public partial class PlanningDetailTwoColumn : ContentView
    {
        /// <summary>
        /// Row view for one planned employee; layout and bindings live in the XAML.
        /// </summary>
        public PlanningDetailTwoColumn()
        {
            // Builds the XAML-compiled grid; the commands are bound through Employees_Container.
            InitializeComponent();
        }
    }
}
