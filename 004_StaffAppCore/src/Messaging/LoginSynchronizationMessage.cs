/*
 * Message carrying a password that is read-only after construction.
 */
namespace StaffApp.Core.Messaging
{
    public class LoginSynchronizationMessage
    {
        public LoginSynchronizationMessage(string password)
        {
            Password = password;
        }

        public string Password { get; }
    }
}
