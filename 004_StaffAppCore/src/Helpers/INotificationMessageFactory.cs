/*
 * Builds a NotificationMessage from a SimpleNotificationMessage and hands it back through a
 * callback rather than returning it.
 */
using Infrastructure.Shared.Helpers;
using StaffApp.Core.Messaging;
using System;

namespace StaffApp.Core.Helpers
{
    public interface INotificationMessageFactory
    {
        void CreateNotification(SimpleNotificationMessage msg, Action<NotificationMessage> setNotification);
    }
}
