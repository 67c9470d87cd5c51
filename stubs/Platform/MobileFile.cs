// Stand-in for 003's AndroidFile (IMobileFile on 001's AbstractFile): the files lie in the user's Personal
// folder, which the Host and the tests point at their data folder.
using System;
using Com.Sage.AllaRix.Reusable.FileHandling;

namespace Headless
{
    public class MobileFile : AbstractFile
    {
        public override string AbsolutePath
        {
            get
            {
                var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                return RelativePath?.Length > 0 ? folder + "/" + RelativePath : folder;
            }
        }
    }
}
