// Stand-in for 003's AndroidToast (002's IToast): the short notice shows once on the next screen.
using StaffApp.UIElements;

namespace Headless
{
    public class Toast : IToast
    {
        private readonly HeadlessPlatform platform;

        public Toast(HeadlessPlatform platform)
        {
            this.platform = platform;
        }

        public void LongAlert(string message) => platform.Notify(message);

        public void ShortAlert(string message) => platform.Notify(message);
    }
}
