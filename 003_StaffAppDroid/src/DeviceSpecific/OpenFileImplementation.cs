/*
 * Opens a local file in another app. It wraps the path in a FileProvider content URI and sends a
 * view intent for the given MIME type from the current activity. It also holds a storage-read
 * permission check that requests the permission when it has been denied.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.Content;
using Infrastructure.Shared.Helpers;
using Plugin.CurrentActivity;
using StaffApp.Core.DeviceSpecific;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Xamarin.Essentials.Permissions;
using Activity = Android.App.Activity;
using File = Java.IO.File;
using Uri = Android.Net.Uri;


namespace StaffApp.Droid.DeviceSpecific
{
    public class OpenFileImplementation : IFileManagement
    {
        public Task<string> OpenFile(string filePath, string mimeType)
        {
            File javaFile = new File(filePath);
            // The FileProvider authority must match a provider declared by the app, or
            // GetUriForFile throws.
            var photoURI = FileProvider.GetUriForFile(CrossCurrentActivity.Current.AppContext, "com.privelia.StaffApp.fileprovider", javaFile);

            Intent intent = new Intent(Intent.ActionView);

            intent.SetDataAndType(photoURI, mimeType);
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.NewDocument);
            // Lets the receiving app read the content URI without holding storage permission
            // itself.
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);

            ((Activity)CrossCurrentActivity.Current.Activity).StartActivity(intent);

            // Returns the input path unchanged, without waiting for the viewer.
            return Task.FromResult(filePath);
        }

        private async Task<bool> CheckFileAccessPermissions()
        {
            PermissionStatus status = await CheckStatusAsync<StorageRead>();
            // Only a Denied status triggers a request; any other status that is not Granted yields
            // false.
            if (status == PermissionStatus.Denied)
            {
                status = await RequestAsync<StorageRead>();
            }

            return status == PermissionStatus.Granted;
        }
    }
}
