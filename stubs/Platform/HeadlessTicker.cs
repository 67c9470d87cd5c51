// Stand-in for the phone's animation clock: frames at about 60 per second, delivered on the main thread.
using System.Threading;
using Xamarin.Forms.Internals;

namespace Headless
{
    public sealed class HeadlessTicker : Ticker
    {
        private readonly UiThread ui;
        private Timer timer;

        public HeadlessTicker(UiThread ui)
        {
            this.ui = ui;
        }

        protected override void EnableTimer() => timer = new Timer(_ => ui.Post(__ => SendSignals(), null), null, 16, 16);

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
