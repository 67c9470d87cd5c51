/*
 * A reusable Xamarin.Forms content view whose layout comes from its XAML, compiled at build time;
 * the code-behind only loads that markup.
 */
using StaffApp.Core.Views.AdditionalPlanningInfoModelTemplate;
using StaffApp.Core.ViewModels;
using Xamarin.Forms;
using StaffApp.Core.Custom;
using Infrastructure.Shared;
using StaffApp.Core.Helpers;

using Xamarin.Forms.Xaml;
using Unity;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using Plugin.Media.Abstractions;
using Plugin.Media;
using System.Net.Http;
using Microsoft.AppCenter.Crashes;

namespace StaffApp.Core.Views.AdditionalPlanningInfoModelTemplate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InvoicingTemplate : ContentView
	{
		public InvoicingTemplate ()
		{
			// Builds the elements declared in the XAML; named elements stay null until this runs.
			InitializeComponent ();
		}
	}
}
