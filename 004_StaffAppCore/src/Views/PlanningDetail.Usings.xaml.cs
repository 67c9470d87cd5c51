using Infrastructure.Shared;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StaffApp.Core.Services;
using StaffApp.Core.Strings;
using StaffApp.Core.Util;
using StaffApp.Services;
using StaffApp.Services.WebService;
using Syncfusion.SfNumericUpDown.XForms.Internal;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;

namespace StaffApp.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PlanningDetail : ContentView, INotifyPropertyChanged
	{

	}
}
