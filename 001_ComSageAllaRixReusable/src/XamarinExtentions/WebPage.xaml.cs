/*
 * A page that fills its XAML-defined absolute layout with a web view for a given source and
 * content type. IsLoading queues adding or removing one shared loading overlay on top of the view.
 * While the page is shown, Android resizes the window for the soft keyboard instead of panning it.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

using Com.Sage.AllaRix.Reusable.Enums;

using Application = Xamarin.Forms.Application;

namespace Com.Sage.AllaRix.Reusable.XamarinExtentions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebPage : ContentPage
    {
        private bool isLoading;

        private readonly LoadingOverlay loadingOverlay = new LoadingOverlay("");

        public WebPage(string source, WebContentType contentType = WebContentType.html, Action<string> callbackAction = null)
        {
            // This must run first, because it creates absoluteLayout from the XAML used below.
            InitializeComponent();

            // The proportional rectangle 0,0,1,1 with all flags makes the web view cover the whole
            // layout.
            absoluteLayout.Children.Add(new CustomWebView(callbackAction)
            {
                Uri = source,
                ContentType = contentType,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            }, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
        }

        public bool IsLoading
        {
            set
            {
                // Setting the same value again does nothing, so the overlay is never added twice.
                // The flag changes at once, while the layout change is queued for the main thread.
                if (value != isLoading)
                {
                    if (value)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            absoluteLayout.Children.Add(loadingOverlay);
                        });

                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            absoluteLayout.Children.Remove(loadingOverlay);
                        });
                    }
                    isLoading = value;
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Switches back to pan mode on leaving, so pages shown afterwards pan for the keyboard
            // unless they set their own mode.
            Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Pan);
        }
    }
}
