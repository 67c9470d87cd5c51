/*
 * Names the events passed to IFirebaseLogger.LogEvent: login and page opened.
 */
namespace Com.Sage.AllaRix.Reusable.Logging
{
    public enum FirebaseEvent
    {
        Login,
        Page_Opened
    }
}
