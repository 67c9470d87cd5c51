using System.Globalization;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// A position in decimal degrees. 0,0 stands for "no position" (Empty).
    /// </summary>
    public class Coordinates
    {
        public static Coordinates Empty => new Coordinates(0, 0);

        public Coordinates(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public bool IsEmpty()
        {
            return Latitude == 0 && Longitude == 0;
        }

        /// <summary>
        /// Reads the texts the server sends ("51.2194", also "51,2194"); a missing or unreadable
        /// part gives Empty.
        /// </summary>
        public static Coordinates Parse(string latitude, string longitude)
        {
            return TryParse(latitude, out var lat) && TryParse(longitude, out var lon) ? new Coordinates(lat, lon) : Empty;
        }

        private static bool TryParse(string text, out double value)
        {
            return double.TryParse(text?.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        public override string ToString()
        {
            return Latitude.ToString(CultureInfo.InvariantCulture) + "," + Longitude.ToString(CultureInfo.InvariantCulture);
        }
    }
}
