/*
 * Message whose Subject is fixed at construction, with a settable text and connection flag.
 */
namespace StaffApp.Core.Messaging
{
    public class SimpleNotificationMessage
    {
        public SimpleNotificationMessage(string subject)
        {
            Subject = subject;
        }
        public string Subject { get; }

        public string Message { get; set; }

        public bool IsConnected { get; set; }
    }
}
