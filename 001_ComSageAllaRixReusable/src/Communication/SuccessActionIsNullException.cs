/*
 * Internal serializable exception type with the four standard constructors, including the
 * protected serialization one; it declares no members of its own.
 */
namespace Com.Sage.AllaRix.Reusable.Communication
{
    using global::System;
    using global::System.Runtime.Serialization;

    [Serializable]
    internal class SuccessActionIsNullException : Exception
    {
        public SuccessActionIsNullException() : base() { }
        public SuccessActionIsNullException(string message) : base(message) { }
        public SuccessActionIsNullException(string message, Exception innerException) : base(message, innerException) { }
        protected SuccessActionIsNullException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
