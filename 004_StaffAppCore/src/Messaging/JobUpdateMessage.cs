/*
 * Message that stores a Guid passed to its constructor.
 */
using System;

namespace StaffApp.Core.Messaging
{
    public class JobUpdateMessage
    {
        private readonly Guid _id;

        public JobUpdateMessage(Guid id)
        {
            _id = id;
        }
    }
}
