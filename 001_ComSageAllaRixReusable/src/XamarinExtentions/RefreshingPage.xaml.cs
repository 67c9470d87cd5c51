/*
 * A base page that uses the iOS safe area and calls RefreshLists each time it appears; subclasses
 * override RefreshLists to reload their data.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
namespace Com.Sage.AllaRix.Reusable.XamarinExtentions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RefreshingPage : ContentPage
    {
        public RefreshingPage()
        {
            On<iOS>().SetUseSafeArea(true);
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Called before the base handler on each appearance.
            RefreshLists();
            base.OnAppearing();
        }

        public virtual void RefreshLists()
        {

        }
	}
}
