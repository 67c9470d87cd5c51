/*
 * Exception carrying nothing beyond the message it passes to Exception.
 */
using System;

namespace StaffApp.Exceptions
{
    public class NoCategoryException : Exception
    {
        public NoCategoryException(string message) : base(message)
        {

        }
    }
}
