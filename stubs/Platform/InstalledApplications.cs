// Stand-in for 003's DeviceSpecific/InstalledApplications (IInstalledApplications): the navigation apps on
// this phone. Its maps app and Waze open through the Launcher, which says what would open.
using Infrastructure.Shared.Helpers;

namespace Headless
{
    public class InstalledApplications : IInstalledApplications
    {
        public NavigationApplication[] GetNavigationApplications()
            => new[] { NavigationApplication.GoogleMaps, NavigationApplication.Waze };
    }
}
