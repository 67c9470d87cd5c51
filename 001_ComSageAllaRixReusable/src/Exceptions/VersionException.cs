/*
 * Sealed exception that carries a Message for display; its base exception text stays the default.
 */
using Com.Sage.AllaRix.Reusable.Display;

namespace Com.Sage.AllaRix.Reusable.Exceptions
{
    public sealed class VersionException : System.Exception
    {
        public Message DisplayMessage { get; set; }

        public VersionException(Message displayMessage)
        {
            DisplayMessage = displayMessage;
        }
    }
}
