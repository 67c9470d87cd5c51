using System;

namespace Infrastructure.Shared.Exceptions
{
    /// <summary>
    /// Carries a state report (with the store files attached) to crash reporting.
    /// </summary>
    public class SendStateException : Exception
    {
        public SendStateException(string message) : base(message)
        {
        }
    }
}
