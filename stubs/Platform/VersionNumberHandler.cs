// Stand-in for the phone head's IVersionNumberHandler (no head in the tree has one): the version of the
// installed app, which is the version of the app's assembly.
using System.Reflection;
using Com.Sage.AllaRix.Reusable.Interfaces;

namespace Headless
{
    public class VersionNumberHandler : IVersionNumberHandler
    {
        private readonly Assembly appAssembly;

        public VersionNumberHandler(Assembly appAssembly)
        {
            this.appAssembly = appAssembly;
        }

        public string GetVersionNumber() => appAssembly.GetName().Version.ToString(3);
    }
}
