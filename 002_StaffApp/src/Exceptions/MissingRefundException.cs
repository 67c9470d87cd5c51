/*
 * Exception type that only forwards its message to the base Exception.
 */
using System;

namespace StaffApp.Exceptions
{
    public class MissingRefundException : Exception
    {
        public MissingRefundException(string message) : base(message)
        {

        }
    }
}
