/*
 * Code-behind for a page whose content is defined in its XAML file.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views.AdditionalPlanningInfoModelTemplate
{

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectResource : ContentPage
	{
		public SelectResource()
		{
			// Loads the XAML layout; any added setup must come after this call.
			InitializeComponent();
		}
	}
}
