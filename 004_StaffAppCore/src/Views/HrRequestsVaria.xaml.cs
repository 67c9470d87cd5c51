/*
 * Declares a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
namespace StaffApp.Core.Views
{
	using System.CodeDom.Compiler;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	
	
	[XamlCompilationAttribute(XamlCompilationOptions.Compile)]
	public partial class HrRequestsVaria : ContentPage
	{
		
		public HrRequestsVaria()
		{
			// Builds the XAML-defined controls; named elements stay null until this runs.
			this.InitializeComponent();
		}
	}
}
