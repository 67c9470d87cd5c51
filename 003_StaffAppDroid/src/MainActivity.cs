/*
 * Starts the Android app. The launcher activity initializes platform libraries, Firebase and crash
 * reporting, then Xamarin.Forms, and loads the shared application. It publishes two static values
 * that other Android classes read: the application context, used by the Firebase logger, and the
 * Firebase instance-id result, used by the token handler. Permission results are passed to the
 * permission helpers before the base handling runs.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Com.Sage.AllaRix.Reusable.FileHandling;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement.Sessionhandler;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Firebase;
using Firebase.Iid;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using StaffApp.UIElements;
using Telerik.XamarinForms.InputRenderer.Android;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Forms;
using Java.Util;
using Android.Gms.Extensions;
using Firebase.Analytics;
using Telerik.XamarinForms.Input;
using ZXing.Net.Mobile.Android;
using Plugin.Media;
using Android.Provider;
using Android.Net;

namespace StaffApp.Droid
{
    [Activity(Theme = "@style/splashscreen", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Assigned during OnCreate; code that reads it before then sees null.
        /// </summary>
        public static Context AppContext { get; set; }        
        /// <summary>
        /// Filled by a background task started in OnCreate, and null until that lookup completes,
        /// so readers must cope with null.
        /// </summary>
        public static IInstanceIdResult InstanceId { get; set; }

        protected override void OnCreate(Bundle bundle)
        {
            Xamarin.Essentials.Platform.Init(this, bundle);
            FirebaseApp.InitializeApp(ApplicationContext);
            Acr.UserDialogs.UserDialogs.Init(this);
            Fabric.Fabric.With(this, new Crashlytics.Crashlytics());
            Crashlytics.Crashlytics.HandleManagedExceptions(true);
            //FirebaseInstanceId token/ unique id of this application installation
            var task = new System.Threading.Tasks.Task(async () =>
            {
                InstanceId = await FirebaseInstanceId.Instance.GetInstanceId().AsAsync<IInstanceIdResult>();
            });
            task.Start();
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            // The action-bar feature and the switch from the splash theme come before
            // base.OnCreate, because window features and the theme must be set before content is
            // created.
            Window.RequestFeature(WindowFeatures.ActionBar);
            SetTheme(Resource.Style.MainTheme);
            AppContext = ApplicationContext;           
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;
            
            // The fingerprint plugin gets a resolver that asks CrossCurrentActivity for the
            // activity, so it uses whichever activity is current when it runs.
            CrossCurrentActivity.Current.Init(this, bundle);
            Plugin.Fingerprint.CrossFingerprint.SetCurrentActivityResolver(() => Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity);
            base.OnCreate(bundle);
            Forms.Init(this, bundle);

            // AppFactory supplies the shared Forms application, which needs Forms.Init to have run
            // first.
            LoadApplication(AppFactory.GetApp());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Permission[] grantResults)
        {
            // Both permission plugins receive the result, so whichever one made the request can
            // complete it.
            PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }                
    }

}
