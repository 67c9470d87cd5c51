/*
 * Message type with no members; only its type tells receivers anything.
 */
namespace StaffApp.Core.Messaging
{
    public class AppSetupSynchronizationMessage
    {
    }
}
