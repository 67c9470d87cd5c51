/*
 * Builds the Sygic launch string: a coordinate form when coordinates are known and an address form
 * otherwise. The result is a plain string, which NavigationManager passes to
 * IOpenSygic.OpenOnDevice. All address parts are trimmed once in the constructor, and null parts
 * stay null.
 */
using System;
using System.Net;
using Infrastructure.Shared.Helpers;

namespace StaffApp.Core.Helpers.Managers
{
    public class SygicUri
    {
        private readonly Coordinates _coordinates;
        private readonly string _country;
        private readonly string _street;
        private readonly string _houseNumber;
        private readonly string _postalCode;
        private readonly string _city;

        public SygicUri(Coordinates coordinates, string? country, string? street, string? houseNumber, string? postalCode, string? city)
        {
            _coordinates = coordinates;
            _country = country?.Trim();
            _street = street?.Trim();
            _houseNumber = houseNumber?.Trim();
            _postalCode = postalCode?.Trim();
            _city = city?.Trim();
        }

        public string ToUri()
        {
            // https://support.sygic.com/en/article/take-me-there-sdk-hints-and-samples
            // com.sygic.aura://coordinate|lon|lat|drive
            // com.sygic.aura://address|country|city|postal_code|street|house_number|drive
            if (_coordinates.IsEmpty())
            {
                // Only the joined fields are URL-encoded, so the pipes between them become %7C
                // while the address| prefix and the trailing |drive stay literal. Null fields give
                // empty segments.
                return "com.sygic.aura://address|" + WebUtility.UrlEncode(_country + "|" + _city + "|" + _postalCode + "|" + _street + "|" + _houseNumber) + "|drive";
            }
            else
            {
                return $"com.sygic.aura://coordinate|{_coordinates.Longitude}|{_coordinates.Latitude}|drive";
            }
        }
    }
}
