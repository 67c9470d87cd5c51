/*
 * Page code-behind whose content is defined entirely in its build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExtraTask_SelectLocation : ContentPage
	{
		public ExtraTask_SelectLocation()
		{
			// Builds the XAML-declared controls; without it the page stays empty.
			InitializeComponent();
		}
	}
}
