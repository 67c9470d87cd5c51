using System;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// Great-circle distance over the earth's surface (haversine formula, mean radius 6371 km), in km
    /// to one decimal, as the planning list shows it ("12.5 km").
    /// </summary>
    public class DistanceCalculator : IDistanceCalculator
    {
        private const double EarthRadiusKm = 6371.0;

        public double GetDistance(Coordinates from, Coordinates to)
        {
            var dLat = ToRadians(to.Latitude - from.Latitude);
            var dLon = ToRadians(to.Longitude - from.Longitude);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                    + Math.Cos(ToRadians(from.Latitude)) * Math.Cos(ToRadians(to.Latitude)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return Math.Round(EarthRadiusKm * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a)), 1);
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
    }
}
