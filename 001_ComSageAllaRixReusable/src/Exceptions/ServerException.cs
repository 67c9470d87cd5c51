/*
 * Sealed exception type for server errors, with the three usual constructors.
 */
namespace Com.Sage.AllaRix.Reusable.Exceptions
{
    public sealed class ServerException : System.Exception
    {
        public ServerException()
        {
        }

        public ServerException(string message) : base(message)
        {
        }

        public ServerException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }
}
