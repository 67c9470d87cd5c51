/*
 * Builds a Google Maps driving-directions link that targets the coordinates when they are present
 * and otherwise a one-line address built from the trimmed parts.
 */
using System;
using System.Globalization;
using System.Net;
using Infrastructure.Shared.Helpers;

namespace StaffApp.Core.Helpers.Managers
{
    public class GoogleMapsUri
    {
        private readonly Coordinates _coordinates;
        private readonly string _street;
        private readonly string _houseNumber;
        private readonly string _postalCode;
        private readonly string _city;
        private readonly NumberFormatInfo _numberFormat;

        public GoogleMapsUri(Coordinates coordinates, string? street = "", string? houseNumber = "", string? postalCode = "", string? city = "")
        {
            // A cloned invariant format with '.' as the decimal separator keeps the coordinates in
            // the URL the same whatever the device culture is.
            _numberFormat = (NumberFormatInfo) CultureInfo.InvariantCulture.NumberFormat.Clone();
            _numberFormat.NumberDecimalSeparator = ".";
            _numberFormat.NumberGroupSeparator = "";
            _coordinates = coordinates;
            _street = street?.Trim();
            _houseNumber = houseNumber?.Trim();
            _postalCode = postalCode?.Trim();
            _city = city?.Trim();
        }

        public Uri ToUri()
        {
            if (!_coordinates.IsEmpty())
            {
                // %2C is an encoded comma, so latitude 52.1 and longitude 4.3 give
                // destination=52.1%2C4.3.
                return new Uri($"https://www.google.com/maps/dir/?api=1&destination={_coordinates.Latitude.ToString(_numberFormat)}%2C{_coordinates.Longitude.ToString(_numberFormat)}&travelmode=driving");
            }
            else
            {
                // Null parts concatenate as empty text. WebUtility.UrlEncode turns the spaces into
                // '+' and the comma into %2C.
                return new Uri($"https://www.google.com/maps/dir/?api=1&query={WebUtility.UrlEncode(_street + " " + _houseNumber + ", " + _postalCode + " " + _city)}&dir_action=navigate&travelmode=driving");
            }
        }
    }
}
