/*
 * Message with a success flag, a message text and an accompanying object array.
 */
namespace StaffApp.Core.Messaging
{
    public class LoginStateMessage
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }

        public object[] MessageParameters { get; set; }
    }
}
