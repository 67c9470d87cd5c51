// Stand-in for the phone's screen information (Device.Info): a 360 x 640 phone screen.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Headless
{
    public sealed class HeadlessDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }
}
