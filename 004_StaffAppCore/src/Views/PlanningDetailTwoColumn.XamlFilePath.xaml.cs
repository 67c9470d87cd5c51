using System.Runtime.CompilerServices;
using StaffApp.Core.Helpers;
using StaffApp.Core.Models;
using StaffApp.Core.Services.Communication;
using StaffApp.Core.ViewModels;
using StaffApp.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation ( XamlCompilationOptions.Compile )]
    [XamlFilePath ( "Views/PlanningDetailTwoColumn.xaml" )]
    public partial class PlanningDetailTwoColumn : ContentView
    {
    }
}
