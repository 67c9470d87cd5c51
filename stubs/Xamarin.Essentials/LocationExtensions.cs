// Stand-in for Xamarin.Essentials LocationExtensions: opening the maps app at a position says what would open.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class LocationExtensions
    {
        public static Task OpenMapsAsync(this Location location)
        {
            if (location == null)
            {
                throw new ArgumentNullException(nameof(location));
            }
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[Map] would open the maps app at {0},{1}", location.Latitude, location.Longitude));
            return Task.CompletedTask;
        }
    }
}
