// Stand-in for the phone's NFC reader (004's INfcTagScanner; no head in the tree has one): scanning asks the
// user for the UUID of the tag held against the phone. Cancelling holds no tag.
using System;
using System.Threading.Tasks;
using Infrastructure.Shared.Nfc;
using Xamarin.Forms;

namespace Headless
{
    public class NfcTagScanner : INfcTagScanner
    {
        public bool IsNfcAvailable() => true;

        public void StartScanning(Action<string> onTagScanned, Action<string> onError)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var uuid = await Application.Current.MainPage.DisplayPromptAsync("NFC", "Hold the phone against the tag: its UUID", "OK", "Cancel");
                if (!string.IsNullOrWhiteSpace(uuid))
                {
                    // A reader reports on its own thread; the app's handler waits there until it is done.
                    await Task.Run(() => onTagScanned(uuid.Trim()));
                }
            });
        }
    }
}
