// Stand-in for Plugin.Connectivity.Abstractions.IConnectivity (not served by NuGet here).
using System;
using System.Threading.Tasks;

namespace Plugin.Connectivity.Abstractions
{
    /// <summary>
    /// Reports whether the machine is connected, raises an event when that changes, and tests
    /// whether a host's port answers; unlike the plugin's interface, it has no connection types or
    /// bandwidths.
    /// </summary>
    public interface IConnectivity : IDisposable
    {
        bool IsConnected { get; }

        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000);
    }
}
