using StaffApp.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanningDetail :  ContentView
    {
        public PlanningDetail()
        {
            // Builds the details above the three buttons; the buttons' bindings read state from
            // bottomButtonBar's BindingContext, not this view's.
            // The bars of a running, paused and finished registration, which the bar's triggers pick.
            Resources.Add("Running", new ControlTemplate(LoadRunningBar));
            Resources.Add("Paused", new ControlTemplate(LoadPausedBar));
            Resources.Add("Finished", new ControlTemplate(CreateTimeInfoTemplateContent));
            InitializeComponent();
            BindableLayout.SetItemTemplate(ImportantDocuments_Container, CreateImportantDocumentTemplate());
        }
    }
}
