/*
 * Channel names for app-state, blocking, login and background synchronization, job execution and
 * notification messages; each value equals its identifier.
 */
namespace StaffApp.Core.Messaging
{
    public static class Topics
    {
        public const string AppState = "AppState";
        public const string BlockingSynchronization = "BlockingSynchronization";
        public const string LoginSynchronization = "LoginSynchronization";
        public const string JobExecution = "JobExecution";
        public const string BackgroundSynchronization = "BackgroundSynchronization";
        public const string Notifications = "Notifications";
    }
}
