// Stand-in for Xamarin.Essentials GeolocationRequest: what a caller asks of the position.
using System;

namespace Xamarin.Essentials
{
    public class GeolocationRequest
    {
        public GeolocationRequest()
        {
        }

        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }

        public TimeSpan Timeout { get; set; }
    }
}
