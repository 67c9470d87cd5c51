/*
 * Writes a location as "lat, lon" with periods as decimal marks; the "$" placeholder keeps the
 * separator comma from being turned into a period, so 47,5 and 8,25 give "47.5, 8.25".
 */
using System;
using Xamarin.Essentials;

namespace Com.Sage.AllaRix.Reusable.ExtensionMethods
{
    public static class LocationExtensions
    {
        public static string ToSAGEString(this Location location)
        {
            return (location.Latitude.ToString() + "$ " + location.Longitude.ToString()).Replace(',', '.').Replace('$', ',');

        }
    }
}
