// Stand-in for Xamarin.Essentials Geolocation (the phone's position): the position is the one given to the Host
// with --location LAT,LON (environment variable ESSENTIALS_LOCATION). Without one the location services count
// as switched off.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        /// <summary>The variable that holds the position as "LAT,LON" (invariant culture).</summary>
        public const string LocationVariable = "ESSENTIALS_LOCATION";

        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Current());

        public static Task<Location> GetLocationAsync(GeolocationRequest request)
            => Task.FromResult(Current() ?? throw new FeatureNotEnabledException("Location services are not enabled on device."));

        private static Location Current()
        {
            var parts = Environment.GetEnvironmentVariable(LocationVariable)?.Split(',');
            if (parts?.Length != 2)
            {
                return null;
            }
            return new Location(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture), DateTimeOffset.Now);
        }
    }
}
