/*
 * Code-behind for a XAML page compiled at build time; the constructor loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Synchronization : ContentPage
	{
		public Synchronization()
		{
			InitializeComponent();
		}
	}
}
