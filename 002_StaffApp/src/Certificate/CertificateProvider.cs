/*
 * Fetches a certificate document from the middleware and hands the bytes on for display as a PDF.
 * The loading overlay is queued onto the main thread before the request starts. Any failure,
 * including a status other than OK, goes to ErrorAction, and StopLoading runs on every path.
 */
using System;
using System.Net;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Enums;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using StaffApp.DataObjects;
using StaffApp.Models.Travel;
using Xamarin.Forms;

namespace StaffApp.Certificate
{
    public class CertificateProvider : DocumentProvider
    {
        /// <summary>
        /// Declared async void, so callers cannot await it or catch its exceptions; all of them are
        /// caught inside, and an error is silently dropped when ErrorAction is null.
        /// </summary>
        public async void LoadAndShowCertificate(CertificateParameterModel parameter)
        {
            try
            {
                if(Main != null)
                {
                    // BeginInvokeOnMainThread only queues the work, so the request below may start
                    // before the overlay is visible; with Main null the request still runs, just
                    // without an overlay.
                    Device.BeginInvokeOnMainThread(() => Main.Children.Add(Overlay));
                }
                
                var results = await MiddlewareRequest.GetBytesFromMiddleware(Url, parameter);
                var responseModel = results.Item1;
                var responseStatus = results.Item2;

                if (responseStatus == HttpStatusCode.OK)
                {
                    ProcessDocumentResponse(responseModel, WebContentType.pdf);
                }
                else
                {
                    // Example: a 404 reply gives the message Failed middleware request
                    // documents/a1Certificate [NotFound], because the enum formats as its name.
                    throw new Exception(string.Format("Failed middleware request {0} [{1}]", Url, responseStatus));
                }            
            }
            catch (Exception e)
            {
                ErrorAction?.Invoke(e);
            }
            finally
            {
                StopLoading();
            }
        }

        /// <summary>
        /// Same text as StaffUrlConstants.certificate, but written out separately, so changing one
        /// leaves the other as it is.
        /// </summary>
        public override string Url { get; set; } = "documents/a1Certificate";

        public override string Title { get; set; } = Language.GetTextById(423, "Meldungen");

    }
}
