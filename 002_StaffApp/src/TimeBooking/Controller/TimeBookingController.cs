/*
 * Drives arrive and leave time booking against the middleware. It fetches the reason lists for
 * arriving and leaving and the user's last booking, and it posts new bookings. Results leave only
 * through the public handler delegates, so a view registers them before calling the methods. Fetch
 * failures are logged and shown as a dialog by DefaultExceptionHandler, while booking failures go
 * to OnException instead. Every request carries the logged-on user's session, and without time
 * rights the last-booking and booking calls only write a debug log.
 */
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using static Com.Sage.AllaRix.Reusable.SessionManagement.Models.User;
using Com.Sage.AllaRix.Reusable.Exceptions;
using StaffApp.DataObjects;
using StaffApp.TimeBooking.Model;
using System;
using System.Collections.Generic;
using System.Net;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Flurl.Http;

namespace StaffApp.TimeBooking.Controller
{

    public class TimeBookingController
    {
        /// <summary>
        /// Raised with the new state after a successful last-booking fetch or booking; the
        /// LastBooking property is also updated on both paths.
        /// </summary>
        public LastBookingReceivedHandler OnLastBookingReceived;
        /// <summary>
        /// Receives the reason list, with true for the arrive list and false for the leave list.
        /// </summary>
        public AbsenceTypesReceivedHandler OnAbsenceTypesReceived;
        /// <summary>
        /// Raised without arguments, only after a successful leave booking.
        /// </summary>
        public FinishActivityRecordingHandler OnLeaveBookingReceived;
        /// <summary>
        /// Receives booking failures from CreateBooking; fetch failures go to
        /// DefaultExceptionHandler instead.
        /// </summary>
        public ExceptionHandler OnException;

        /// <summary>
        /// False when there is no session instance or no logged-on user, so it can be read before
        /// login.
        /// </summary>
        public bool HasTimeRights
        { // has the current user rights for recording times
          // check that user has logged in
            get => SessionHandling.Instance?.LoggedOnUser != null && SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(Rights.time);
        }

        public LastBooking LastBooking { get; private set; }
        /// <summary>
        /// Checked by the fetch methods: a non-null list is handed to the handler without a
        /// request.
        /// </summary>
        public List<AbsenceType> AbsenceTypesArrive { get; private set; }
        public List<AbsenceType> AbsenceTypesLeave { get; private set; }

        public bool RequiresGPS
        {
            get => SessionHandling.Instance?.LoggedOnUser != null && SessionHandling.Instance.LoggedOnUser.RequiresGPS;
        }

        /// <summary>
        /// Set by the caller before a booking. When it is null and RequiresGPS is true,
        /// CreateBooking sends nothing.
        /// </summary>
        public Xamarin.Essentials.Location GPSLocation = null;

        public async Task GetAbsenceTypesForArrive()
        {
            Logger.Info("Fetch AbsenceTypes for ARRIVE");

            try
            {
                var cachedAbsenceTypeList = this.AbsenceTypesArrive;
                if (cachedAbsenceTypeList == null)
                {
                    (AbsenceTypeReponseModel responseModel, HttpStatusCode responseStatusCode) =
                    await MiddlewareRequest.GetFromMiddleware<AbsenceTypeReponseModel>("time/reasonsArrive", new UriParameter() { Session = SessionHandling.Instance?.LoggedOnUser?.UserSession }, true);

                    if (responseStatusCode == HttpStatusCode.OK)
                    {
                        // The handler can receive null when no response model was parsed.
                        OnAbsenceTypesReceived?.Invoke(responseModel?.DataList, true);
                    }
                    else
                    {
                        // The "Failed middleware" prefix makes DefaultExceptionHandler show the
                        // generic text 32 instead of this message.
                        throw new Exception(String.Format("Failed middleware request {0} [{1}]", "time/reasonsArrive", responseStatusCode));
                    }
                }
                else
                {
                    OnAbsenceTypesReceived?.Invoke(cachedAbsenceTypeList, true);
                }
            }
            catch (Exception exc)
            {
                Logger.Error(exc);

                // Errors are not rethrown, so the awaiting caller learns of them only through the
                // dialog.
                this.DefaultExceptionHandler(exc);
            }
        }

        /// <summary>
        /// Shows an error dialog on the UI thread. Example: the exception thrown after a non-OK
        /// status starts with "Failed middleware", which matches the prefix case-insensitively, so
        /// text 32 is shown; any other exception that is not a FlurlHttpException shows its own
        /// Message.
        /// </summary>
        private void DefaultExceptionHandler(Exception e)
        {
            Action callback = null;
            // Any XHR error code other than MiscConstants.xhrErrorJsonOrBackend attaches a
            // callback that logs out and returns to the login screen; it is handed to the dialog.
            if (e is XHRErrorException xhrException) //This is an XHR error created by our middleware, xhrError ist NICHT von Flurl (HttpException)
                if (xhrException.ErrorCode != MiscConstants.xhrErrorJsonOrBackend) callback = () => SessionHandling.Instance.LogOutAndReturnToLogin(true);
            //Display error message
            Device.BeginInvokeOnMainThread(() =>
            {
                Message m;
                if (!e.Message.StartsWith("Failed Middleware", true, System.Globalization.CultureInfo.InvariantCulture) && (e as FlurlHttpException) == null)
                {
                    m = new Message
                    {
                        Title = "Verbindungsfehler",
                        TitleId = 31,
                        Text = e.Message,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    };
                }
                else
                {
                    m = new Message
                    {
                        Title = "Verbindungsfehler",
                        TitleId = 31,
                        Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
                        TextId = 32,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    };
                }

                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(null, m, callback);
            });
        }

        /// <summary>
        /// Works like GetAbsenceTypesForArrive for the leave endpoint; the handler receives false
        /// as its second argument.
        /// </summary>
        public async Task GetAbsenceTypesForLeave()
        {
            Logger.Info("Fetch AbsenceTypes for LEAVE");

            try
            {
                var cachedAbsenceTypeList = this.AbsenceTypesLeave;
                if (cachedAbsenceTypeList == null)
                {
                    (AbsenceTypeReponseModel responseModel, HttpStatusCode responseStatusCode) =
                    await MiddlewareRequest.GetFromMiddleware<AbsenceTypeReponseModel>("time/reasonsLeave", new UriParameter() { Session = SessionHandling.Instance?.LoggedOnUser?.UserSession }, true);

                    if (responseStatusCode == HttpStatusCode.OK)
                    {
                        OnAbsenceTypesReceived?.Invoke(responseModel?.DataList, false);
                    }
                    else
                    {
                        throw new Exception(String.Format("Failed middleware request {0} [{1}]", "time/reasonsLeave", responseStatusCode));
                    }
                }
                else
                {
                    OnAbsenceTypesReceived?.Invoke(cachedAbsenceTypeList, false);
                }
            }
            catch (Exception exc)
            {
                Logger.Error(exc);

                this.DefaultExceptionHandler(exc);
            }
        }

        public async Task GetLastBooking()
        {
            // Without time rights nothing is requested and no handler is called.
            if (HasTimeRights)
            {
                Logger.Debug("GetLastBooking called");

                try 
                { 
                (LastBookingResponseModel responseModel, HttpStatusCode responseStatusCode) =
                    await MiddlewareRequest.GetFromMiddleware<LastBookingResponseModel>("time/lastBooking", new UriParameter() { Session = SessionHandling.Instance?.LoggedOnUser?.UserSession});

                    if (responseStatusCode == HttpStatusCode.OK)
                {
                    // Arrive is true when From is non-empty and Until is empty. For example, From
                    // filled and Until empty gives true, while both filled gives false.
                    LastBooking lB = new LastBooking(responseModel.Text, !responseModel.From.IsNullOrEmpty() && responseModel.Until.IsNullOrEmpty());
                    // Stored before the handler runs, so a handler that reads LastBooking sees the
                    // new value.
                    LastBooking = lB;
                    OnLastBookingReceived?.Invoke(lB);
                }
                else
                {
                        throw new Exception(String.Format("Failed middleware request {0} [{1}]", "time/lastBooking", responseStatusCode));
                }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);

                    this.DefaultExceptionHandler(ex);
                }
            }
            else
            {
                Logger.Debug("User has no rights");
            }
        }

        /// <summary>
        /// Returns at once because CreateBooking is async void, so the outcome arrives only through
        /// the handlers.
        /// </summary>
        public void LeaveBooking(TimeBookingResult result)
        {
            CreateBooking(result, false);
        }

        public void ArriveBooking(TimeBookingResult result)
        {
            CreateBooking(result, true);
        }

        /// <summary>
        /// Builds the booking record, adds the reason and GPS, posts it to time/create and
        /// publishes the reply as the new LastBooking.
        /// </summary>
        private async void CreateBooking(TimeBookingResult result, Boolean IsArriveBooking)
        {
            if (HasTimeRights)
            {
                try
                {
                    // Action is "K" for an arrive booking and "G" for a leave booking.
                    ArriveLeaveBookingModel data = new ArriveLeaveBookingModel
                    {
                        Action = IsArriveBooking ? "K" : "G",
                        Session = SessionHandling.Instance?.LoggedOnUser?.UserSession
                    };

                    // A null reason, which TimeBookingResult also uses for placeholders, leaves
                    // Reason at its empty default.
                    if (result.reason != null)
                    {
                        data.Reason = result.reason.Code;
                    }

                    // A known location is always sent; the booking stops only when the location is
                    // missing and RequiresGPS is true.
                    if (GPSLocation != null) {
                        data.Gps = GPSLocation.ToSAGEString();
                    } else if (RequiresGPS){
                        Logger.Debug("Requires GPS ex");
                        // No handler is called on this path; only the debug log records it.
                        return;
                    }

                        (ArriveLeaveBookingResponseModel responseModel, HttpStatusCode responseStatusCode) =
                    await MiddlewareRequest.PostToMiddleware<ArriveLeaveBookingResponseModel>("time/create", new ArriveLeaveBookingRequestModel
                    {
                        Session = data.Session,
                        Data = data
                    }, true);

                    if (responseStatusCode == HttpStatusCode.OK)
                {
                    // The arrive flag comes from the booking direction, not from the response.
                    LastBooking bookingInfo = new LastBooking(responseModel.Message, IsArriveBooking);

                    // The handler runs before LastBooking is assigned, so reading that property
                    // inside it still gives the previous value.
                    OnLastBookingReceived?.Invoke(bookingInfo);

                    LastBooking = bookingInfo;

                    if (!IsArriveBooking) OnLeaveBookingReceived?.Invoke();
                }
                else
                {
                    // Logs the error fields of the parsed response before the generic exception is
                    // raised.
                    Logger.Error(String.Format("Errorcode: {0} | Error Msg: {1} | XHR : {2}", responseModel.ErrorCode, responseModel.ErrorMessage, responseModel.XhrError));
                    throw new Exception(String.Format("Failed Middleware Request {0} [{1}]", "time/create", responseStatusCode));
                }
                }
                catch (Exception exc)
                {
                    Logger.Error(exc);

                    // Booking errors reach the UI only through this handler; no dialog is shown
                    // here.
                    OnException?.Invoke(exc);
                }

            }
            else
            {
                Logger.Debug("User has no rights");
            }
        }
    }
}
