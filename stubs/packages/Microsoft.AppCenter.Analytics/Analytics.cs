// Stand-in for Microsoft.AppCenter.Analytics's Analytics (not served by NuGet here): writes each
// event it would send to the log.
using System.Collections.Generic;
using Serilog;

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (!AppCenter.Configured)
            {
                Log.Warning("AppCenter: not started, event {Name} dropped", name);
                return;
            }
            Log.Information("AppCenter event {Name} {@Properties}", name, properties);
        }
    }
}
