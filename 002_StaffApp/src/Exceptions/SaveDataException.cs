/*
 * Exception with no data of its own, only the base message.
 */
using System;

namespace StaffApp.Exceptions
{
    public class SaveDataException : Exception
    {
        public SaveDataException(string message) : base(message)
        {

        }
    }
}
