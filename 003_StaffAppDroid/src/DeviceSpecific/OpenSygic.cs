/*
 * Opens a URI string in whatever activity handles it.
 */
using Android.Content;
using Infrastructure.Shared.Helpers;
using Plugin.CurrentActivity;
using Uri = Android.Net.Uri;

namespace StaffApp.Droid.DeviceSpecific
{
    public class OpenSygic : IOpenSygic
    {
        public void OpenOnDevice(string uri)
        {
            var intent = new Intent(Intent.ActionView, Uri.Parse(uri));
            // NewTask is required because the intent is started from the application context, not
            // an activity.
            intent.AddFlags(ActivityFlags.NewTask);
            CrossCurrentActivity.Current.AppContext.StartActivity(intent);
        }
    }
}
