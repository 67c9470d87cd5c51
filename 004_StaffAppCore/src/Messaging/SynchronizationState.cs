/*
 * Four synchronization states: waiting, in progress, finished or faulted, with values 0 to 3.
 */
namespace StaffApp.Core.Messaging
{
    public enum SynchronizationState
    {
        Waiting,
        InProgress,
        Finished,
        Faulted
    }
}
