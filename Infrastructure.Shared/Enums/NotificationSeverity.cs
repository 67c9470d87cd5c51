/*
 * Levels of a NotificationMessage, from information to error; NoConnection uses Warning.
 */
namespace Infrastructure.Shared.Enums
{
    public enum NotificationSeverity
    {
        Info,
        Success,
        Warning,
        Error
    }
}
