/*
 * Builds the page from its compiled XAML and keeps its content inside the iOS safe area, clear of
 * notches and system bars.
 */
using StaffApp.Core.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtraTask_NewCustomer : ContentPage
    {
        public ExtraTask_NewCustomer()
        {
            InitializeComponent();

            // Only iOS applies this setting; other platforms ignore it.
            this.On<iOS>().SetUseSafeArea(true);
        }
    }
}
