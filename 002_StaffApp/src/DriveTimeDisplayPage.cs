/*
 * Shows a drive-time record as a page of display fields. Init stores the record in Data, fetches
 * the field definitions for a trip-time type from the middleware, and CreateFields turns each
 * definition into a display element, fills it from Data and adds it to one section. A failure is
 * logged, shown in a message dialog and passed to an optional callback; LoadingWorked records
 * whether loading succeeded.
 */
using StaffApp.Models.Refund;
using System.Threading.Tasks;
using System.Net;
using System;
using System.Globalization;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Flurl.Http;
using Newtonsoft.Json;
using StaffApp.UIElements;
using Xamarin.Forms;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using StaffApp.Models;
using StaffApp.Models.Travel;

namespace StaffApp
{
    public class DriveTimeDisplayPage : UIElements.InputPage
    {
        public DriveTimeModel Data { get; set; } = null;

        public DriveTimeDisplayPage() : base ()
        {
            // The Continue button is both disabled and hidden on this page.
            ContinueIsEnabled = false;
            ContinueIsVisible = false;
        }

        public async Task Init(string type = "", DriveTimeModel data = null, Action<Exception> loadingError = null)
        {
            // Data is stored before the request because CreateFields, through UpdateValue, reads
            // it to fill the fields.
            Data = data;
            try
            {
                var (responseModel, responseStatus) =
                       await MiddlewareRequest.GetFromMiddleware<TravelFieldsResponseModel>("travel/FieldsOfTripTimes",
                            new UriParameter {Session = SessionHandling.Instance.LoggedOnUser.UserSession, Type = type});
                
                if (responseStatus == HttpStatusCode.OK)
                {
                    CreateFields(responseModel);
                    LoadingWorked = true;
                }
                else
                {
                    // The "Failed Middleware" prefix is what the catch block matches to choose the
                    // generic connection message.
                    throw new Exception($"Failed Middleware Request {"travel/FieldsOfTripTimes"} [{responseStatus}]");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                Action callback = null;
                // An XHR error with any code other than xhrErrorJsonOrBackend gets a callback that
                // logs the user out and returns to login after the message.
                if (ex is XHRErrorException e && e.ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
                {
                    callback = () => SessionHandling.Instance.LogOutAndReturnToLogin(true);
                }

                // The dialog is posted to the main thread; it is shown only if no other message is
                // already showing.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Message message;
                    if (ex.Message.StartsWith("Failed Middleware", true, CultureInfo.InvariantCulture)
                        || ex is FlurlHttpException)
                        message = new Message
                        {
                            Title = "Verbindungsfehler",
                            TitleId = 31,
                            Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
                            TextId = 32,
                            ConfirmText = "OK",
                            ConfirmTextId = 24
                        };
                    else
                        message = new Message
                        {
                            Title = "Verbindungsfehler",
                            TitleId = 31,
                            Text = ex.Message,
                            ConfirmText = "OK",
                            ConfirmTextId = 24
                        };

                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, message, callback);
                });
                LoadingWorked = false;
                // Runs straight away, without waiting for the posted dialog to appear or be
                // closed.
                loadingError?.Invoke(ex);
            }
        }

        public void CreateFields(TravelFieldsResponseModel fields)
        {
            // Each element gets its value before it is added to the single section;
            // InflateElements is called once, after all elements have been added.
            foreach (var timefield in fields.EntryFields)
            {
                var element = DisplayElementFactory.GetDisplayElement(timefield, false, true);
                UpdateValue(element);
                Add(element, "section");
            }
            InflateElements("section");
        }

        protected void UpdateValue(DisplayElement element)
        {
            if (Data != null)
            {
                // Strings are kept as they are, booleans become localized yes/no texts, other
                // values use ToString and null stays null.
                var valueString = Data.GetJsonProperty<DriveTimeModel>(element.Name);
                element.Value = valueString is string s ? s : valueString is bool b ? (b ? Language.GetTextById(407)  : Language.GetTextById(408)) : valueString?.ToString(); // Ja : Nein
                if (!string.IsNullOrEmpty(element.Value))
                {
                    try
                    {
                        // A name such as "start_besch" (underscore at index 5) reads its
                        // description from "start"; a name without an underscore past index 0,
                        // such as "start", reads "start_besch". A missing or null description
                        // falls back to Value, and a failed string cast falls back to Value in the
                        // catch block.
                        var underscoreIndex = element.Name.LastIndexOf("_");
                        element.DisplayValue = (underscoreIndex > 0
                            ? (string) Data.GetJsonProperty<DriveTimeModel>(element.Name.Remove(underscoreIndex))
                            : (string) Data.GetJsonProperty<DriveTimeModel>(element.Name + "_besch")) ?? element.Value;
                    } catch
                    {
                        element.DisplayValue = element.Value;
                        Logger.Info("Description for Property not found");
                    }
                }
            }
        }
    }
}
