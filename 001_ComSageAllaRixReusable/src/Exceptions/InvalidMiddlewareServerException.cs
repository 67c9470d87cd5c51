/*
 * Sealed exception type for an invalid middleware server, offering the empty, message and
 * message-plus-inner constructors.
 */
namespace Com.Sage.AllaRix.Reusable.Exceptions
{
    public sealed class InvalidMiddlewareServerException : System.Exception
    {
        public InvalidMiddlewareServerException()
        {
        }

        public InvalidMiddlewareServerException(string message) : base(message)
        {
        }

        public InvalidMiddlewareServerException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }
}
