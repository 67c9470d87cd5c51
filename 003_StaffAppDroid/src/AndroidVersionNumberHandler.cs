using Com.Sage.AllaRix.Reusable.Interfaces;
using StaffApp.Droid;
using Xamarin.Essentials;
using Xamarin.Forms;
[assembly: Dependency(typeof(AndroidVersionNumberHandler))]

namespace StaffApp.Droid
{
    /// <summary>
    /// The installed app's version name, shown in the board's menu.
    /// </summary>
    public class AndroidVersionNumberHandler : IVersionNumberHandler
    {
        public string GetVersionNumber()
        {
            return AppInfo.VersionString;
        }
    }
}
