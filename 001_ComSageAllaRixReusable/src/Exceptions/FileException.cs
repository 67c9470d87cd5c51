/*
 * Plain exception type with a parameterless, a message and a message-plus-inner-exception
 * constructor, and no serialization constructor.
 */
using System;

namespace Com.Sage.AllaRix.Reusable.Exceptions
{
    public class FileException : Exception
    {
        public FileException()
        {
        }

        public FileException(string message) : base(message)
        {
        }

        public FileException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
