/*
 * Plain exception type; its constructor only hands the message to Exception.
 */
using System;

namespace StaffApp.Exceptions
{
    public class NoPossibleDateException : Exception
    {
        public NoPossibleDateException(string message) : base(message)
        {

        }
    }
}
