/*
 * Loads the annual payslip history for the logged-on user and lists it through the inherited
 * payslip page. GetData requests documents/annualPaySlipHistory with the user's session. On an OK
 * status, OnReceivedPayslips turns each entry into a PaySlip list item and shows the list on the
 * main thread. Other statuses and failures go to ErrorAction, except an
 * InvalidUserOrPasswordException, whose message is shown directly.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using StaffApp.Models.PaySlip;
using Xamarin.Forms;
using HttpServiceHandler = Com.Sage.AllaRix.Reusable.HttpServiceClient.Models.UriParameter;
using StaffApp.DataObjects;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;

namespace StaffApp
{
    /// <summary>Page for Annual Payslip</summary>
    public class AnnualPayslipHistoryPage : PaySlipHistoryPage
    {
        /// <summary>Constructor.</summary>
        public AnnualPayslipHistoryPage()
        {
            // Sets inherited fields: the document path used for annual payslips and the middleware
            // version 2.11.10 this page needs.
            url = "documents/annualPaySlip";
            neededMiddlewareVersion = new Version(2, 11, 10);
        }

        /// <summary>Gets this data.</summary>
        public override async void GetData()
        {
            // Exceptions are caught inside because this async void method returns no task a caller
            // could observe.
            try
            {
                var httpServiceParameter = new HttpServiceHandler { Session = SessionHandling.Instance.LoggedOnUser.UserSession };
                (var responeModel, HttpStatusCode responseStatuscode) = await MiddlewareRequest.GetFromMiddleware<AnnualPaySlipHistoryResponseModel>("documents/annualPaySlipHistory", httpServiceParameter);

                if (responseStatuscode == HttpStatusCode.OK)
                {
                    OnReceivedPayslips(responeModel);
                }
                else
                {
                    // The failure is logged, then thrown, so it reaches the catch below and goes
                    // to ErrorAction.
                    var escMsg = $"Failed Middleware Request {"documents/annualPaySlipHistory"} [{responseStatuscode}]";
                    Logger.Error(escMsg);
                    throw new Exception(escMsg);
                }
            }
            catch (Exception e)
            {
                // A wrong user or password shows the exception's own message on the main thread
                // instead of going to ErrorAction.
                if (e is InvalidUserOrPasswordException)
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(
                        this,
                        new Message { Title = "Verbindungsfehler", TitleId = 31, Text = e.Message, ConfirmText = "OK", ConfirmTextId = 24 }
                        ));
                }
                else
                {
                    ErrorAction(e);
                }
            }
        }

        /// <summary>Executed on received payslips.</summary>
        /// <param name="response">The response.</param>
        private void OnReceivedPayslips(AnnualPaySlipHistoryResponseModel response)
        {
            try
            {
                var payslips = new List<PaySlip>();
                foreach (var p in response.AnnualPayslips)
                {
                    // Parameter 1 of text 311 is set to this entry's year just before the title
                    // lookup, so each item's title lookup uses its own year.
                    Language.UpdateParameterForTranslation(311, 1, p.ValidThrouYear.ToString());
                    var ps = new PaySlip()
                    {
                        Pwd = p.PasswordRequired ? "yes" : "no",
                        Count = p.Counter,
                        Title = Language.GetTextById(311, "Jahreslohnzettel"),
                        ImageSource = "annual_moneybag_colored.png",
                        Subtitle = p.TaxOfficeTransferDate.IsNullOrEmpty() ? "" : Language.GetTextById(312, "Wurde bereits an das Finanzamt übermittelt"),
                    };
                    // Pwd is "yes" or "no" from PasswordRequired. Subtitle stays empty until a tax
                    // office transfer date is present.
                    payslips.Add(ps);
                }
                // ShowPayslips receives both the response and the built list and runs on the main
                // thread.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => ShowPayslips(response, payslips));
            }
            catch (Exception e)
            {
                // A failure while building the list is logged and passed to ErrorAction, and no
                // list is shown.
                Logger.Error(e);
                ErrorAction(e);
            }
        }
    }
}
