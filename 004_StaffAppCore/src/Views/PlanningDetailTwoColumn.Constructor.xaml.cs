using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    public partial class PlanningDetailTwoColumn : ContentView
    {
        /// <summary>
        /// The planning's detail with this view's own bar below it; layout and bindings live in the XAML.
        /// </summary>
        public PlanningDetailTwoColumn()
        {
            // Builds the XAML-compiled layout; the bar's commands are bound through bottomButtonBar.
            // The bars of a registration not started, running and paused, which the bar's triggers pick.
            Resources.Add("NotStarted", new ControlTemplate(LoadNotStartedBar));
            Resources.Add("Running", new ControlTemplate(LoadRunningBar));
            Resources.Add("Paused", new ControlTemplate(LoadPausedBar));
            InitializeComponent();
            // The bar below the detail is this view's own.
            ((View)Detail.FindByName("bottomButtonBar")).IsVisible = false;
        }
    }
}
