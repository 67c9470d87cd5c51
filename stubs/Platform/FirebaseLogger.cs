// Stand-in for 003's FirebaseLogger (IFirebaseLogger): the analytics events are written to the trace log
// (the Host shows it with the other logs).
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Com.Sage.AllaRix.Reusable.Logging;

namespace Headless
{
    public class FirebaseLogger : IFirebaseLogger
    {
        public void LogEvent(FirebaseEvent firebaseEvent, Dictionary<string, string> parameters = null)
            => Trace.WriteLine($"Analytics event {firebaseEvent} {string.Join(", ", parameters?.Select(p => p.Key + "=" + p.Value) ?? Enumerable.Empty<string>())}");
    }
}
