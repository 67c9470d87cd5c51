/*
 * Logs a FirebaseEvent; the string parameter map may be omitted and defaults to null.
 */
using System.Collections.Generic;

namespace Com.Sage.AllaRix.Reusable.Logging
{
    public interface IFirebaseLogger
    {
        void LogEvent(FirebaseEvent firebaseEvent, Dictionary<string, string> parameters = null);
    }
}
