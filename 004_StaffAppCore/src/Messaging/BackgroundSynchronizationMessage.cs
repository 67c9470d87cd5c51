/*
 * Message carrying a single MustStart flag for background synchronization.
 */
namespace StaffApp.Core.Messaging
{
    public class BackgroundSynchronizationMessage
    {
        public bool MustStart { get; set; }
    }
}
