/*
 * Sealed exception type for an unrecognized runtime platform, with the empty, message and
 * message-plus-inner constructors.
 */
namespace Com.Sage.AllaRix.Reusable.Exceptions
{
    public sealed class UnknownRuntimePlatformException : System.Exception
    {
        public UnknownRuntimePlatformException()
        {
        }

        public UnknownRuntimePlatformException(string message) : base(message)
        {
        }

        public UnknownRuntimePlatformException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }
}
