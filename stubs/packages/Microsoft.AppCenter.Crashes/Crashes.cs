// Stand-in for Microsoft.AppCenter.Crashes's Crashes (not served by NuGet here): writes each error
// report it would send (the exception, its properties and the attached files) to the log.
using System;
using System.Collections.Generic;
using System.Linq;
using Serilog;

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            if (!AppCenter.Configured)
            {
                Log.Warning(exception, "AppCenter: not started, error report dropped");
                return;
            }
            var files = (attachments ?? new ErrorAttachmentLog[0]).Where(a => a != null).Select(a => $"{a.FileName} ({a.ContentType}, {a.Data?.Length ?? 0} bytes)");
            Log.Error(exception, "AppCenter error report {@Properties} attachments [{Attachments}]", properties, string.Join(", ", files));
        }
    }
}
