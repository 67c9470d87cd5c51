// Stand-in for the phone head's IAppVersionNumber (004; no head in the tree has one): the version of the
// installed app, which is the version of the app's assembly.
using Infrastructure.Shared.Version;

namespace Headless
{
    public class CoreAppVersionNumber : IAppVersionNumber
    {
        public string Get() => typeof(StaffApp.Core.App).Assembly.GetName().Version.ToString(3);
    }
}
