/*
 * Describes what a caller of INavigationManager.StartNavigation must supply: a Page, localized
 * strings, latitude and longitude as strings, and an address split into street, number, postal
 * code and city.
 */
using Infrastructure.Shared.Extensions;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers.Managers
{
    public interface IMustNavigate
    {
        Page Page { get; }

        DefaultValueDictionary<string, string> Localizations { get; }

        string LocationLatitude { get; }
        string LocationLongitude { get; }

        string LocationStreet { get; }

        string LocationStreetNumber { get; }

        string LocationPostalCode { get; }

        string LocationCity { get; }
    }
}
