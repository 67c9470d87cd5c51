/*
 * Returns the device's current coordinates, reusing a recent cached fix when it qualifies and
 * otherwise requesting a fresh one. GetCurrentLocation runs on a background task and takes a
 * static single-slot semaphore shared by all instances, so lookups run one at a time. It then
 * executes GetCurrentLocationInternal on the main thread. Failures are logged and yield
 * Coordinates.Empty instead of an exception.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Infrastructure.Shared.Helpers;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;
using Geolocation = Xamarin.Essentials.Geolocation;

namespace StaffApp.Core.Helpers.Managers
{
    public class GeolocationManager : ILocationManager
    {
        /// <summary>
        /// Oldest cached fix that is accepted, in seconds as measured by GetAge.
        /// </summary>
        private const int maxAge = 30;
        /// <summary>
        /// Largest Accuracy value accepted for a cached fix; Xamarin.Essentials reports accuracy in
        /// meters.
        /// </summary>
        private const int maxAccuracy = 25;
        private static Semaphore getLocationSemaphore = new Semaphore(1, 1);

        /// <summary>
        /// Returns the seconds since the fix's timestamp. If that cannot be computed,
        /// double.MaxValue makes the cached fix fail the age check.
        /// </summary>
        private double GetAge(Location location)
        {
            try
            {
                var now = DateTimeOffset.Now;
                var age = now.Subtract(location.Timestamp);
                return age.TotalSeconds;
            }
            catch
            {
                return double.MaxValue;
            }
        }

        public async Task<Coordinates> GetCurrentLocation(Action? startAquiringNewLocation = null, Action? stopAquiringNewLocation = null)
        {
            return await Task.Run(async () => {
                getLocationSemaphore.WaitOne();
                var coordinates = await Device.InvokeOnMainThreadAsync(() => GetCurrentLocationInternal(startAquiringNewLocation, stopAquiringNewLocation));
                getLocationSemaphore.Release();

                return coordinates;
        });
        }

        public async Task<Coordinates> GetCurrentLocationInternal(Action? startAquiringNewLocation = null, Action? stopAquiringNewLocation = null)
        {
            try
            {
                var location = await Geolocation.GetLastKnownLocationAsync();
                // A null Accuracy makes the comparison false, so a cached fix without an accuracy
                // is never reused. Mock-provider fixes are rejected here and again below.
                if (location != null && !location.IsFromMockProvider && location.Accuracy <= maxAccuracy && GetAge(location) <= maxAge)
                {
                    Log.Verbose("GeolocationManager: Cached location determined: Longitude={Longitude}; Latitude={Latitude}", location.Longitude, location.Latitude);
                    return new Coordinates(location.Latitude, location.Longitude);
                }
                // The start callback fires only when a fresh fix is needed. The finally block
                // still runs the stop callback on every path, including the early cached return.
                startAquiringNewLocation?.Invoke();
                // A fresh fix is not checked against maxAccuracy or maxAge; the request waits up
                // to 10 seconds.
                location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(10)));
                if (location != null && !location.IsFromMockProvider)
                {
                    Log.Verbose("GeolocationManager: New location determined: Longitude={Longitude}; Latitude={Latitude}", location.Longitude, location.Latitude);
                    return new Coordinates(location.Latitude, location.Longitude);
                }
                Log.Verbose("GeolocationManager: No location available");
            }
            catch (PermissionException pe)
            {
                Log.Warning(pe, "GeolocationManager: Unable to get the location");
                // A missing permission also posts LOCATION_NO_PERMISSION on the Notifications
                // channel.
                MessagingCenter.Instance.Send(new StaffApp.Core.Messaging.SimpleNotificationMessage("LOCATION_NO_PERMISSION"), "Notifications");
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "GeolocationManager: Unable to get the location");
            }
            finally
            {
                stopAquiringNewLocation?.Invoke();
            }
            return Coordinates.Empty;
        }
    }
}
