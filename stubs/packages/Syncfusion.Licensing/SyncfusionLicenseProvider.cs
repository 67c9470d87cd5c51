// Stand-in for Syncfusion.Licensing's SyncfusionLicenseProvider (not served by NuGet here).
// No key is valid here: the licence stays unregistered, the log says so once, and the controls
// carry on as unlicensed ones do.
using Serilog;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        private static bool _reported;

        public static bool IsRegistered => false;

        public static void RegisterLicense(string licenseKey)
        {
            if (_reported)
            {
                return;
            }
            _reported = true;
            Log.Warning("Syncfusion licence: the key is not valid; the controls run unlicensed");
        }
    }
}
