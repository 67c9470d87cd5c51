/*
 * Builds a Waze deep link that starts navigation. The constructor trims and stores the address
 * parts. ToUri uses the coordinates when they are not empty and otherwise a search query of the
 * address.
 */
using System;
using System.Globalization;
using System.Net;
using Infrastructure.Shared.Helpers;

namespace StaffApp.Core.Helpers.Managers
{
    /// <summary>
    /// Builds a Waze navigation link, preferring coordinates and falling back to the written address.
    /// </summary>
    public class WazeUri
    {
        private readonly Coordinates _coordinates;
        private readonly string _street;
        private readonly string _houseNumber;
        private readonly string _postalCode;
        private readonly string _city;

        public WazeUri(Coordinates coordinates, string street = "", string houseNumber = "", string postalCode = "", string city = "")
        {
            _coordinates = coordinates;
            // A null part stays null and then joins into the query as empty text.
            _street = street?.Trim();
            _houseNumber = houseNumber?.Trim();
            _postalCode = postalCode?.Trim();
            _city = city?.Trim();
        }

        public Uri ToUri()
        {
            if (!_coordinates.IsEmpty())
            {
                // Coordinates always with "." decimals, e.g. ll=51.2194%2C4.4025.
                return new Uri($"https://waze.com/ul?ll={_coordinates.Latitude.ToString(CultureInfo.InvariantCulture)}%2C{_coordinates.Longitude.ToString(CultureInfo.InvariantCulture)}&navigate=yes");
            }
            // The parts join as "street number, postal city" and are URL-encoded, e.g. "Main St 5,
            // 2000 Antwerp" becomes q=Main+St+5%2C+2000+Antwerp.
            return new Uri($"https://waze.com/ul?q={WebUtility.UrlEncode(_street + " " + _houseNumber + ", " + _postalCode + " " + _city)}&navigate=yes");
        }
    }
}
