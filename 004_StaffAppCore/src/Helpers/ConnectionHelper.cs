/*
 * Reports connectivity in two steps: the device must have a network, then the API server must
 * answer on port 80 within five seconds.
 */
using System.Threading.Tasks;
using Plugin.Connectivity;
using StaffApp.Core.Services.Contract;

namespace StaffApp.Core.Helpers
{
    public class ConnectionHelper
    {
        public static async Task<bool> IsConnected()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                return false;
            }

            var isServerReachable = await CrossConnectivity.Current.IsRemoteReachable(Api.Server, port: 80, msTimeout: 5000);

            return isServerReachable;
        }
    }
}
