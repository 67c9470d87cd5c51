/*
 * Message that carries an AppState instance in a settable property.
 */
using StaffApp.Core.Store;

namespace StaffApp.Core.Messaging
{
    public class AppStateMessage
    {
        public AppState State { get; set; }
    }
}
