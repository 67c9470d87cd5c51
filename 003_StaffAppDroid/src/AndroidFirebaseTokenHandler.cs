using Com.Sage.AllaRix.Reusable.SessionManagement.Sessionhandler;

namespace StaffApp.Droid
{
    public class AndroidFirebaseTokenHandler : IFirebaseTokenHandler
    {
        public string GetFirebaseToken()
        {
            // Returns an empty string until the background lookup in MainActivity has completed.
            return MainActivity.InstanceId?.Token ?? "";
        }
    }
}
