/*
 * Exception type for SAML logout responses, with the three usual constructors and no extra
 * members.
 */
namespace Com.Sage.AllaRix.Reusable.Exceptions
{
    public class SamlLogOutResponseException : System.Exception
    {
        public SamlLogOutResponseException()
        {
        }

        public SamlLogOutResponseException(string message) : base(message)
        {
        }

        public SamlLogOutResponseException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }
}
