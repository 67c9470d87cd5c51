/*
 * Resolves file locations for shared file-handling code under the app's personal folder, and is
 * registered with the Xamarin.Forms dependency service.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Com.Sage.AllaRix.Reusable.FileHandling;
using StaffApp.Droid;
using Xamarin.Forms;
[assembly: Dependency(typeof(AndroidFile))]

namespace StaffApp.Droid
{
    public class AndroidFile : AbstractFile, IMobileFile
    {
        public override string AbsolutePath
        {
            get
            {
                var fileLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                // The null-conditional makes a null RelativePath compare false, so null and empty
                // both return the bare folder; "logs/a.txt" gives "<personal>/logs/a.txt".
                if (RelativePath?.Length > 0)
                {
                    fileLocation = fileLocation + "/" + RelativePath;
                }



                return fileLocation;
            }
        }
    }
}
