/*
 * Shows Android toast messages for shared code through the IToast dependency, using the
 * application context; the two methods differ only in how long the toast stays visible.
 */
using Android.App;
using Android.Widget;
using StaffApp.UIElements;
using StaffApp.Droid;
using Xamarin.Forms;
[assembly: Dependency(typeof(AndroidToast))]

namespace StaffApp.Droid
{
    public class AndroidToast : IToast
    {
        public void LongAlert(string message)
        {
            Toast.MakeText(Android.App.Application.Context, message, ToastLength.Long).Show();
        }

        public void ShortAlert(string message)
        {
            Toast.MakeText(Android.App.Application.Context, message, ToastLength.Short).Show();
        }
    }
}
