/*
 * Lets the user pick an installed navigation app and opens it with a route to the location held by
 * an IMustNavigate parent. StartNavigation first asks ShowNavigationDisplayActionSheet for a
 * choice, then builds an app-specific link from the parent's coordinates and address fields. Apple
 * Maps, Google Maps and Waze links are opened through Launcher.OpenAsync. Every Sygic variant goes
 * through a platform service that is available only on Android.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers.Managers
{
    public class NavigationManager : NotifyPropertyChangedBase, INavigationManager
    {
        private readonly IOpenSygic? _openSygic;
        private readonly IInstalledApplications _installedApplications;

        public NavigationManager(IInstalledApplications installedApplications)
        {
            // The Sygic opener is resolved from the Unity container only on Android. On other
            // platforms the field stays null, and any Sygic choice shows a not-supported alert
            // instead.
            if (Device.RuntimePlatform == Device.Android)
            {
                _openSygic = UnityConfig.Container.Resolve<IOpenSygic>();
            }
            _installedApplications = installedApplications;
        }

        public async Task StartNavigation(IMustNavigate parent)
        {
            // The choice is made before the try block, so only errors raised while building or
            // launching the link are logged and reported.
            var chosenApplication = await ShowNavigationDisplayActionSheet(parent);
            try
            {
                // A null choice launches nothing.
                if (chosenApplication != null)
                {
                    switch (chosenApplication)
                    {
                        case NavigationApplication.AppleMaps:
                            await Launcher.OpenAsync(new AppleMapsUri(Coordinates.Parse(parent.LocationLatitude, parent.LocationLongitude), parent.LocationStreet, parent.LocationStreetNumber, parent.LocationPostalCode, parent.LocationCity).ToUri());
                            break;
                        case NavigationApplication.GoogleMaps:
                            await Launcher.OpenAsync(new GoogleMapsUri(Coordinates.Parse(parent.LocationLatitude, parent.LocationLongitude), parent.LocationStreet, parent.LocationStreetNumber, parent.LocationPostalCode, parent.LocationCity).ToUri());
                            break;
                        case NavigationApplication.Waze:
                            await Launcher.OpenAsync(new WazeUri(Coordinates.Parse(parent.LocationLatitude, parent.LocationLongitude), parent.LocationStreet, parent.LocationStreetNumber, parent.LocationPostalCode, parent.LocationCity).ToUri());
                            break;
                        case NavigationApplication.Sygic:
                        case NavigationApplication.SygicLite:
                        case NavigationApplication.SygicLite2:
                        case NavigationApplication.SygicLite3:
                            if (Device.RuntimePlatform == Device.Android && _openSygic != null)
                            {
                                // Sygic gets a string URI and no country, so its address form has
                                // an empty country segment.
                                _openSygic.OpenOnDevice(new SygicUri(Coordinates.Parse(parent.LocationLatitude, parent.LocationLongitude), null, parent.LocationStreet, parent.LocationStreetNumber, parent.LocationPostalCode, parent.LocationCity).ToUri());
                            }
                            else
                            {
                                await parent.Page.DisplayAlert(parent.Localizations["PlanningDetail_Navigation_Title"], parent.Localizations["PlanningDetail_Navigation_NotSupported"], parent.Localizations["Ok_Text"]);
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Error opening navigation application");
                // The chosen application's name is attached to the App Center error report.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string>()
                {
                    { "ChosenApplication", $"{chosenApplication}" }
                });
            }
        }

        /// <summary>
        /// With exactly one installed app, the sheet is skipped and that app is returned. Otherwise
        /// the user picks by display name, and the chosen text is mapped back to an application
        /// with ToNavigationApplication.
        /// </summary>
        private async Task<NavigationApplication?> ShowNavigationDisplayActionSheet(IMustNavigate parent)
        {
            var availableOptions = _installedApplications.GetNavigationApplications();
            if (availableOptions.Length == 1)
            {
                return availableOptions.First();
            }

            // The sheet shows the strings produced by Name(), so ToNavigationApplication has to
            // map those same strings back.
            var options = availableOptions.Select(option => option.Name()).ToArray();
            var selectedOption = await parent.Page.DisplayActionSheet(parent.Localizations["PlanningDetail_Navigation_ActionSheetTitle"], parent.Localizations["Cancel_Text"], null, options);
            return selectedOption.ToNavigationApplication();
        }
    }
}
