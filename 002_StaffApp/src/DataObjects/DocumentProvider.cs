/*
 * Downloads a document as bytes from the middleware, rejects bodies that read as error messages,
 * writes the rest to a local file and pushes a viewer page onto a NavigationPage found at Parent
 * or at Parent's own parent. While a download runs, Overlay sits in Main; it is removed once the
 * page is pushed and again by StopLoading. Exceptions from any step go to ErrorAction. Every
 * pushed page gets a Share toolbar item and, when AdditionalAction is set, a second item that
 * hands it a pop callback and the page. ShowWebsite uses the same toolbar and push steps for a
 * URL, with nothing downloaded.
 */
using Com.Sage.AllaRix.Reusable;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Enums;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.FileHandling;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Newtonsoft.Json;
using StaffApp.Models.Time;
using System;
using System.Linq;
using System.Net;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace StaffApp.DataObjects
{
    public class DocumentProvider
    {
        public Page DisplayingPage { get; set; }

        /// <summary>
        /// Layout that hosts Overlay while loading; when null, no overlay is shown or removed.
        /// </summary>
        public AbsoluteLayout Main { get; set; } = null;
        public LoadingOverlay Overlay { get; set; } = new LoadingOverlay("");

        /// <summary>
        /// Receives exceptions from loading and processing; when null they are swallowed.
        /// </summary>
        public Action<Exception> ErrorAction { get; set; } = null;

        /// <summary>
        /// Must be a NavigationPage or have one as its direct parent, or showing a page throws
        /// NotImplementedException inside the main-thread callback.
        /// </summary>
        public Element Parent { get; set; } = null;

        /// <summary>
        /// Only ever hidden and stopped here, by StopLoading; starting it is left to the caller.
        /// </summary>
        public ActivityIndicator ActivityIndicator { get; set; } = null;

        public virtual string Url { get; set; }

        public virtual string Title { get; set; }

        /// <summary>
        /// Called with an action that pops the pushed page and with that page, so the handler can
        /// close the viewer itself.
        /// </summary>
        public Action<Action, ContentPage> AdditionalAction { get; set; } = null;

        public string AdditionalActionText { get; set; }
        public string AdditionalActionImage { get; set; }

        /// <summary>
        /// Being async void, callers cannot await it; failures reach them only through ErrorAction.
        /// Any status other than OK shows nothing and just stops loading.
        /// </summary>
        public async void LoadAndShowDocument(TimeDocumentUriParameterModel parameter)
        {
            try
            {
                if (Main != null)
                    Device.BeginInvokeOnMainThread(() => Main.Children.Add(Overlay));

                (byte[] responseModel, HttpStatusCode responseStatus) = await MiddlewareRequest.GetBytesFromMiddleware(Url, parameter);

                if (responseStatus == HttpStatusCode.OK)
                    ProcessDocumentResponse(responseModel, WebContentType.pdf);
            }
            catch (Exception ex)
            {
                ErrorAction?.Invoke(ex);
            }
            finally
            {
                // Runs on every outcome, including non-OK responses, so the overlay and indicator
                // never stay up.
                StopLoading();
            }

        }

        protected void ProcessDocumentResponse(byte[] response, WebContentType contentType)
        {
            try
            {
                // The bytes are decoded as UTF-8 only to look for the word "error" in any case;
                // the file itself is written from the raw bytes.
                string responseString = Encoding.UTF8.GetString(response, 0, response.Length);

                // response is actually error message instead of file
                if (responseString.ToLower().Contains("error"))
                {
                    string message = null;
                    // Deserialization failures and a model with no message both end in the generic
                    // "Error getting PDF" exception, since the throw below is caught by this
                    // block's own catch.
                    try
                    {
                        StreamErrorResponseModel erorModel = JsonConvert.DeserializeObject<StreamErrorResponseModel>(responseString);

                        // The first entry of Messages wins over the single Message field.
                        if (erorModel.Messages != null && erorModel.Messages.Any())
                            message = erorModel.Messages.First().Message;
                        else if (!erorModel.Message.IsNullOrEmpty())
                        {
                            message = erorModel.Message;
                        }
                        else
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        throw new ServerException($"Error getting PDF");
                    }

                    // Escapes to the outer catch and is passed to ErrorAction.
                    throw new ServerException(message);
                }




                IMobileFile file = DependencyService.Get<IMobileFile>();

                // The timestamp down to hundredths of a second gives each download its own file
                // name.
                file.Name = "document" + String.Format("_{0:yyyyMMddHHmmss_ff}", DateTime.Now);
                file.Extention = contentType.ToString();

                // Read before the callback so the viewer and the Share action both use this exact
                // path.
                string filePath = file.FullFilenameAndPath;
                file.Write(response);

                Device.BeginInvokeOnMainThread(() =>
                {
                    ContentPage webPage;
                    // Only pdf opens in InternalViewerPage; any other content type is shown by
                    // WebPage.
                    if (contentType == WebContentType.pdf)
                    {
                        webPage = new InternalViewerPage(filePath);
                    }
                    else
                    {
                        webPage = new WebPage(filePath, contentType);
                    }


                    webPage.ToolbarItems.Add(new ToolbarItem("Share", "share_white.png", () =>
                    {
                        ShareFileRequest ShareRequest = new ShareFileRequest();
                        ShareRequest.Title = Title;
                        ShareRequest.File = new ShareFile(filePath);
                        Share.RequestAsync(ShareRequest);
                    }));

                    if (AdditionalAction != null)
                    {
                        webPage.ToolbarItems.Add(new ToolbarItem(AdditionalActionText, AdditionalActionImage, () =>
                        {
                            AdditionalAction?.Invoke(() => PopPage(), webPage);
                        }));
                    }

                    if (Parent is NavigationPage parentNavigationPage)
                    {
                        parentNavigationPage.PushAsync(webPage);
                        // The overlay is removed only after a successful push; StopLoading has
                        // usually queued its own removal earlier.
                        Main?.Children.Remove(Overlay);
                    }
                    else if (Parent.Parent is NavigationPage superParentNavigationPage)
                    {
                        superParentNavigationPage.PushAsync(webPage);
                        Main?.Children.Remove(Overlay);
                    }
                    else
                        throw new NotImplementedException("Currently only supports NavigationPage");
                });
            }
            catch (Exception e)
            {
                ErrorAction?.Invoke(e);
            }

        }

        /// <summary>
        /// Uses the same lookup order as the push: Parent first, then Parent's parent; if neither
        /// is a NavigationPage, nothing is popped.
        /// </summary>
        protected void PopPage() 
        {
            Element element = Parent;
            if (element is NavigationPage parentNavigationPage)
            {
                Device.BeginInvokeOnMainThread(() => parentNavigationPage.PopAsync());
            }
            else
            {
                element = Parent.Parent;

                if (element is NavigationPage grandParentNavigationPage)
                {
                    Device.BeginInvokeOnMainThread(() => grandParentNavigationPage.PopAsync());
                }
            }
        }

        protected void StopLoading()
        {
            if (Main != null)
                Device.BeginInvokeOnMainThread(() => Main.Children.Remove(Overlay));
            // The indicator changes are queued to the main thread, like the overlay removal.
            if (ActivityIndicator != null)
                Device.BeginInvokeOnMainThread(() =>
            {
                ActivityIndicator.IsRunning = false; ActivityIndicator.IsVisible = false;

            });
        }

        /// <summary>
        /// Pushes a WebPage for the URL with no overlay; its Share action sends the URL as text
        /// rather than a file.
        /// </summary>
        public void ShowWebsite(string url) 
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var webview = new WebPage(url, WebContentType.html);

                webview.ToolbarItems.Add(new ToolbarItem("Share", "share_white.png", () =>
                {
                    ShareTextRequest request = new ShareTextRequest
                    {
                        Uri = url,
                    };
                    request.Title = Title;
                    Share.RequestAsync(request);

                }));

                if (AdditionalAction != null)
                {
                    webview.ToolbarItems.Add(new ToolbarItem(AdditionalActionText, AdditionalActionImage, () =>
                    {
                        AdditionalAction?.Invoke(()=> PopPage(), webview);
                    }));
                }

                if (Parent is NavigationPage parentNavigationPage)
                    parentNavigationPage.PushAsync(webview);
                else if (Parent.Parent is NavigationPage superParentNavigationPage)
                    superParentNavigationPage.PushAsync(webview);
                else
                    throw new NotImplementedException("Currently only supports NavigationPage");

            });

        }
    }
}
