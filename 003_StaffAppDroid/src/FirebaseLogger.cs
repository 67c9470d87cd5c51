/*
 * Sends analytics events to Firebase for shared code. Each event is named by the enum value's
 * ToString, and optional string parameters travel in a Bundle. It uses the context that
 * MainActivity stores.
 */
using Android.OS;
using Com.Sage.AllaRix.Reusable.Logging;
using Xamarin.Forms;
using StaffApp.Droid;
[assembly: Dependency(typeof(FirebaseLogger))]

namespace StaffApp.Droid
{
    class FirebaseLogger : IFirebaseLogger
    {
        void IFirebaseLogger.LogEvent(FirebaseEvent firebaseEvent, System.Collections.Generic.Dictionary<string, string> parameters)
        {
            var firebaseAnalytics = Firebase.Analytics.FirebaseAnalytics.GetInstance(MainActivity.AppContext);
            if (parameters == null)
                firebaseAnalytics.LogEvent(firebaseEvent.ToString(), null);
            else
            {
                var bundle = new Bundle();
                // Each pair is written under the fixed keys item_id and item_name, so a later pair
                // overwrites an earlier one; {a:1, b:2} sends b and 2.
                foreach (var param in parameters)
                {
                    bundle.PutString("item_id", param.Key);
                    bundle.PutString("item_name", param.Value);
                }
                firebaseAnalytics.LogEvent(firebaseEvent.ToString(), bundle);
            }
        }
    }
}
