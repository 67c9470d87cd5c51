/*
 * Internal serializable exception type with the four usual constructors, including the protected
 * one that rebuilds it from serialization data; it adds no members of its own.
 */
namespace Com.Sage.AllaRix.Reusable.Communication
{
    using global::System;
    using global::System.Runtime.Serialization;

    [Serializable]
    internal class ErrorActionIsNullException : Exception
    {
        public ErrorActionIsNullException() : base() { }
        public ErrorActionIsNullException(string message) : base(message) { }
        public ErrorActionIsNullException(string message, Exception innerException) : base(message, innerException) { }
        protected ErrorActionIsNullException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
