/*
 * Navigation apps to choose from; member order must match the Names array in
 * NavigationApplicationExtensions.
 */
namespace Infrastructure.Shared.Helpers
{
    public enum NavigationApplication
    {
        BrowserMaps,
        AppleMaps,
        GoogleMaps,
        Waze,
        Sygic,
        SygicLite,
        SygicLite2,
        SygicLite3,
        SygicFleet,
        SygicTruck,
        SygicTaxi,
        SygicCarBike
    }
}
