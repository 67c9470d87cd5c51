/*
 * Sealed exception type for a wrong user name or password, with the three usual constructors.
 */
namespace Com.Sage.AllaRix.Reusable.Exceptions
{
    public sealed class InvalidUserOrPasswordException : System.Exception
    {
        public InvalidUserOrPasswordException()
        {
        }

        public InvalidUserOrPasswordException(string message) : base(message)
        {
        }

        public InvalidUserOrPasswordException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }
}
