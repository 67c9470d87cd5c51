/*
 * A WebView that reports finishing navigations to an optional callback passed to its constructor.
 * Uri and ContentType are plain properties that this class does not read.
 */
using Com.Sage.AllaRix.Reusable.Enums;
using Xamarin.Forms;

namespace Com.Sage.AllaRix.Reusable.XamarinExtentions
{
    public class CustomWebView : WebView
    {
        public string Uri { get; set; }
        public WebContentType ContentType { get; set; }

        private readonly System.Action<string> callBackAction;

        public CustomWebView(System.Action<string> callback = null)
        {
            callBackAction = callback;
            Navigated += CustomWebView_Navigated;
        }

        private void CustomWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // This is a substring match, so "finishok" or "finishbad" anywhere in the URL,
            // including the query, passes the full URL to the callback. Without a callback,
            // nothing happens.
            if (e.Url.Contains("finishok") || e.Url.Contains("finishbad"))
            {
                callBackAction?.Invoke(e.Url);
            }
        }
    }
}
