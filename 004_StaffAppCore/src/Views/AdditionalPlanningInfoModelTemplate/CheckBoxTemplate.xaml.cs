/*
 * Code-behind for a reusable view whose layout is defined in its XAML file.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views.AdditionalPlanningInfoModelTemplate
{

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CheckBoxTemplate : ContentView
	{
		public CheckBoxTemplate()
		{
			// Builds the XAML-declared children; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
