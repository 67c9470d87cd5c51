/*
 * Builds the PlanningDetail content view, whose XAML is compiled at build time because of the
 * XamlCompilation attribute.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanningDetail : ContentView
    {
        #region Constructor

        /// <summary>
        /// Constructor for Planning Details View
        /// </summary>
        public PlanningDetail()
        {
            // Loads the XAML layout, so named child elements exist only after this call.
            InitializeComponent();
        }

        #endregion Constructor
    }
}
