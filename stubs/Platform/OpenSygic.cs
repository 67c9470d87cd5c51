// Stand-in for 003's DeviceSpecific/OpenSygic (IOpenSygic): hands the link to the navigation app, which on
// this phone is a notice of what would open.
using Infrastructure.Shared.Helpers;

namespace Headless
{
    public class OpenSygic : IOpenSygic
    {
        private readonly HeadlessPlatform platform;

        public OpenSygic(HeadlessPlatform platform)
        {
            this.platform = platform;
        }

        public void OpenOnDevice(string uri) => platform.Notify($"Sygic would open {uri}");
    }
}
