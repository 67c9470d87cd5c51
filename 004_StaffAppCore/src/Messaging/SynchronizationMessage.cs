/*
 * Message with a subject, a SynchronizationState and an optional exception.
 */
using System;

namespace StaffApp.Core.Messaging
{
    public class SynchronizationMessage
    {
        public string Subject { get; set; }
        public SynchronizationState State { get; set; }
        public Exception Exception { get; set; }
    }
}
