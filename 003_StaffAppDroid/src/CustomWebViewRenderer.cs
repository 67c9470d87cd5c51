/*
 * Decides how a CustomWebView shows its Uri on Android. PDF content goes to an InternalViewerPage
 * pushed onto the enclosing navigation stack, web addresses load directly after clearing cookies,
 * and anything else is treated as a local file path. The checks run in that order, so an http
 * address ending in .pdf opens in the viewer page.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Webkit;
using Com.Sage.AllaRix.Reusable.Enums;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using StaffApp.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
[assembly:ExportRenderer(typeof(CustomWebView),typeof(CustomWebViewRenderer))]
namespace StaffApp.Droid
{
    public class CustomWebViewRenderer : WebViewRenderer
    {
        public CustomWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null) return;
            var customWebView = Element as CustomWebView;
            Control.Settings.AllowUniversalAccessFromFileURLs = false;
            if (customWebView.ContentType == WebContentType.pdf || (customWebView.Uri != null && customWebView.Uri.ToLower().EndsWith(".pdf")))
            {                
                // Navigation runs on the main thread; when the grandparent is a NavigationPage,
                // the current page is popped before the viewer is pushed, so the viewer takes its
                // place.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var pdfViewerPage = new InternalViewerPage(customWebView.Uri);
                    if (customWebView.Parent is NavigationPage page1)
                        page1.PushAsync(pdfViewerPage);
                    if (customWebView.Parent.Parent is NavigationPage page2)
                    {
                        page2.PopAsyncInner(false, true);
                        page2.PushAsync(pdfViewerPage);
                    }

                });
                return;
            }

            // Only lowercase scheme prefixes match here, and all stored cookies are removed before
            // the page loads.
            if(customWebView.ContentType == WebContentType.Url || (customWebView.Uri != null && (customWebView.Uri.StartsWith("https://") || customWebView.Uri.StartsWith("http://"))))
            {
                CookieManager.Instance.RemoveAllCookie();
                Control.LoadUrl(customWebView.Uri);
                return;
            }

            Control.LoadUrl($"file://{customWebView.Uri}");
        }
    }
}
