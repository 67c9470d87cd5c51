/*
 * Builds the list of navigation apps the user can choose from: the browser-maps option, plus any
 * of a fixed set of navigation packages found installed on the device. Each package is checked
 * through the Android package manager.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Infrastructure.Shared.Helpers;
using Serilog;
using Xamarin.Forms;

namespace StaffApp.Droid.DeviceSpecific
{
    public class InstalledApplications : IInstalledApplications
    {
        /// <summary>
        /// Package lookup throws NameNotFoundException when the package is not installed, and this
        /// turns that into false. Every missing package is logged at error level, even though its
        /// absence is ordinary.
        /// </summary>
        private bool Contains(string applicationUri)
        {
            try
            {
                var app = Android.App.Application.Context.ApplicationContext;
                app.PackageManager.GetPackageInfo(applicationUri, PackageInfoFlags.Activities);
                return true;
            }
            catch (PackageManager.NameNotFoundException ex)
            {
                Log.Error(ex, "InstalledApplications.Contains");
                return false;
            }
        }

        public NavigationApplication[] GetNavigationApplications()
        {
            // The result always starts with the browser-maps entry, and installed packages are
            // appended in the order checked below. For example, with only the truck package
            // installed, the array holds two entries: browser maps, then that one.
            var applications = new List<NavigationApplication> { NavigationApplication.BrowserMaps };
            if (Contains("com.waze"))
            {
                applications.Add(NavigationApplication.Waze);
            }

            if (Contains("com.sygic.fleet"))
            {
                applications.Add(NavigationApplication.SygicFleet);
            }

            if (Contains("com.sygic.truck"))
            {
                applications.Add(NavigationApplication.SygicTruck);
            }

            if (Contains("com.sygic.taxi"))
            {
                applications.Add(NavigationApplication.SygicTaxi);
            }

            if (Contains("com.sygic.drive"))
            {
                applications.Add(NavigationApplication.SygicCarBike);
            }
            return applications.ToArray();
        }
    }
}
