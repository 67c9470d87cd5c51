/*
 * Exception type with the usual four constructors: none, a message, a message with inner
 * exception, and the protected one that rebuilds it from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace Com.Sage.AllaRix.Reusable.Exceptions
{
    public class DoNotUseException : Exception
    {
        public DoNotUseException()
        {
        }

        public DoNotUseException(string message) : base(message)
        {
        }

        public DoNotUseException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected DoNotUseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
