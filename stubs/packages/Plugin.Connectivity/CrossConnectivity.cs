// Stand-in for Xam.Plugin.Connectivity's CrossConnectivity (not served by NuGet here).
// This machine's network: connected while any network interface (loopback included, as the servers
// here run on 127.0.0.1) is up; a change of the machine's network availability is reported; a remote
// is reachable when a TCP connection to its port opens within the timeout.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; set; } = new MachineConnectivity();

        private class MachineConnectivity : IConnectivity
        {
            public MachineConnectivity()
            {
                NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
            }

            public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

            public bool IsConnected => NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback);

            /// <summary>
            /// Stops reporting changes of the network.
            /// </summary>
            public void Dispose()
            {
                NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
            }

            private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
            {
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = IsConnected });
            }

            public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
            {
                if (string.IsNullOrWhiteSpace(host))
                {
                    return false;
                }
                using (var client = new TcpClient())
                {
                    try
                    {
                        var connect = client.ConnectAsync(host, port);
                        _ = connect.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
                        return await Task.WhenAny(connect, Task.Delay(msTimeout)).ConfigureAwait(false) == connect && !connect.IsFaulted && client.Connected;
                    }
                    catch (Exception e) when (e is SocketException || e is ArgumentException)
                    {
                        return false;
                    }
                }
            }
        }
    }
}
