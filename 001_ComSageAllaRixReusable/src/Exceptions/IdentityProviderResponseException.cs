/*
 * Exception type for identity provider responses, with the three usual constructors and no extra
 * members.
 */
namespace Com.Sage.AllaRix.Reusable.Exceptions
{
    public class IdentityProviderResponseException : System.Exception
    {
        public IdentityProviderResponseException()
        {
        }

        public IdentityProviderResponseException(string message) : base(message)
        {
        }

        public IdentityProviderResponseException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }
}
