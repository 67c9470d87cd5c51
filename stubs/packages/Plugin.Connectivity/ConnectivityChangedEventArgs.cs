// Stand-in for Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs (not served by NuGet here).
using System;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }
}
