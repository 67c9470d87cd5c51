/*
 * Code-behind for a login page that, on tablets only, narrows and centers the form container, and
 * moves keyboard focus between entry fields or opens a web page in the device browser from UI
 * events.
 */
using StaffApp.Core.ViewModels;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        public Login()
        {
            InitializeComponent();
        }
 
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Tablets get a fixed 400-unit width; other idioms keep the layout defined in XAML.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                TabletContainer.WidthRequest = 400;
                TabletContainer.HorizontalOptions = LayoutOptions.Center;
            }
        }
        private void Login_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
        private void GoToWebsite(object sender, System.EventArgs e)
        {
            Launcher.OpenAsync("http://www.galranix.com/");
        }
        /// <summary>
        /// Hands focus to the Password entry when the wired event fires.
        /// </summary>
        void ToPassword(object sender, System.EventArgs e)
        {
            Password.Focus();
        }
        void ToHostname(object sender, System.EventArgs e)
        {
            Hostname.Focus();
        }
    }
}
