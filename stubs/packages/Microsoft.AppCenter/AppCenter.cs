// Stand-in for Microsoft.AppCenter's AppCenter (not served by NuGet here). Nothing is sent anywhere:
// what would go to the service is written to the log (Serilog) instead.
using System;
using System.Linq;
using Serilog;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// Whether Start has run; until then analytics and crash reports are dropped, as on a device.
        /// </summary>
        public static bool Configured { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            Configured = true;
            Log.Information("AppCenter: started with {Services}", string.Join(", ", (services ?? new Type[0]).Select(s => s.Name)));
        }

        public static void SetUserId(string userId)
        {
            Log.Information("AppCenter: user id {UserId}", userId);
        }
    }
}
