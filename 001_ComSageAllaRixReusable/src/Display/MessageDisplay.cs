/*
 * Shows an alert on a page unless that page already has an alert pending through this class, and
 * runs an optional callback after the alert is dismissed.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Com.Sage.AllaRix.Reusable.Display
{
    public static class MessageDisplay
    {
        private static readonly List<Page> pagesToShowMessage = new List<Page>();

        public static void DisplayMessageIfNoOtherMessageIsShowing(Page page, Message message , System.Action callback = null)
        {
            // A null page is ignored, and a second request for a page that is already showing an
            // alert is dropped, not queued.
            if (!pagesToShowMessage.Contains(page) && page != null)
            {
                pagesToShowMessage.Add(page);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await page.DisplayAlert(message.TranslatedTitle, message.TranslatedText, message.TranslatedConfirmText);

                    // Dismissing any alert clears every registered page, not only this one.
                    pagesToShowMessage.Clear();

                    callback?.Invoke();
                });
            }
        }
    }
}
