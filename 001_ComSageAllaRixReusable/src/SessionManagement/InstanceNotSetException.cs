/*
 * Exception whose default message says SessionHandling.Init must be called before
 * SessionHandling.Instance is used.
 */
using System;
using System.Runtime.Serialization;

namespace Com.Sage.AllaRix.Reusable.SessionManagement
{
    [Serializable]
    class InstanceNotSetException : Exception
    {
        public InstanceNotSetException()
            : base("SessionHandling.Init must be called before using SessionHandling.Instance") { }

        public InstanceNotSetException(string message) : base(message) { }

        public InstanceNotSetException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Serialization constructor that goes with the Serializable attribute.
        /// </summary>
        protected InstanceNotSetException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
