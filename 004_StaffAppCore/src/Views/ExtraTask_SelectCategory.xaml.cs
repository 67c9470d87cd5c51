/*
 * Code-behind for a content page whose XAML is compiled at build time; its constructor only builds
 * the UI declared in that XAML.
 */
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;

using Rg.Plugins.Popup;

using StaffApp.Core.Models;
using StaffApp.Core.Helpers;
using StaffApp.Core.Services;
using StaffApp.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtraTask_SelectCategory : ContentPage
    {
        public ExtraTask_SelectCategory()
        {
            // Creates the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
