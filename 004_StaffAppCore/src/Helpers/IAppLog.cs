/*
 * Logging contract for named events with an optional key, sync time and location flag, for errors,
 * and for app-state messages.
 */
using System;

namespace StaffApp.Core.Helpers
{
    public interface IAppLog
    {
        void LogEvent(string name, string key = "", DateTime? syncDateTime = null, bool location = false);

        void LogError(string name, Exception ex, string key = "");

        void SendAppState(string msg = "SendState");
    }
}
