/*
 * Hands shared code the Firebase instance token that MainActivity fetches in the background, or an
 * empty string while no result is stored.
 */
using Com.Sage.AllaRix.Reusable.SessionManagement.Sessionhandler;
using StaffApp.Droid;
using Xamarin.Forms;
[assembly: Dependency(typeof(AndroidFirebaseTokenHandler))]

namespace StaffApp.Droid
{
    public class AndroidFirebaseTokenHandler : IFirebaseTokenHandler
    {
        public string GetFirebaseToken()
        {
            return MainActivity.InstanceId?.Token ?? "";
        }
    }
}
