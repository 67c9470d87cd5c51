/*
 * Builds and fills the drive-time entry form. Init asks the middleware endpoint
 * "travel/FieldsOfTripTimes" for field definitions, and CreateFields turns each field into a
 * display element. UpdateValue pre-fills each element from DataArray when data was given, or with
 * defaults when it was not. The timestamp found in the passed data is kept and added back through
 * Values. The "zeitbis" time is set to the current time under different rules in UpdateValue,
 * OnAppearing and FinishDriveTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using Com.Sage.AllaRix.Reusable;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.Communication;
using StaffApp.Models;
using StaffApp.UIElements;
using StaffApp.Models.Travel;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Xamarin.Forms;
using Com.Sage.AllaRix.Reusable.Logging;

namespace StaffApp
{
    public class DrivetimeInputPage : InputPage
    {

        #region Properties

        /// <summary>
        /// Holds the TimeStamp of the first model in the passed data that has one. It stays null
        /// when no data is given or no model carries a timestamp.
        /// </summary>
        private long? timeStamp = null;

        public override List<DisplayfieldModel> Values
        {
            get
            {
                // When a timestamp is known, the returned list gets an extra entry that carries
                // only TimeStamp, so it is sent out together with the field values.
                var values = base.Values;
                if (timeStamp != null)
                {
                    values.Add(new DisplayfieldModel() { TimeStamp = timeStamp });
                }
                return values;
            }
            set => base.Values = value;
        }

        private bool isNewDriveTime = true;

        #endregion

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // If no key has that name, FirstOrDefault on the dictionary returns a default pair
            // whose Key is null, which the next check guards against.
            var zeitbisElement = displayElements.FirstOrDefault(x => x.Key.Name == "zeitbis");
            // A filled "zeitbis" is replaced with the current time only if it differs from now and
            // DataArray holds no "zeitbis" value, so a saved end time is kept.
            if (zeitbisElement.Key != null && !String.IsNullOrEmpty(zeitbisElement.Key.Value))
                if (zeitbisElement.Key.Value != DateTime.Now.ToString("HH:mm"))
                    if (String.IsNullOrEmpty(DataArray.FirstOrDefault(x => "zeitbis" == x.Name)?.Value))
                        zeitbisElement.Key.Value = DateTime.Now.ToString("HH:mm");
        }

        #region UI Handling

        public async Task Init(string type = "", List<DisplayfieldModel> data = null, System.Action<Exception> loadingError = null, bool newDriveTime = true)
        {
            // DataArray and isNewDriveTime must be set before the request, because CreateFields
            // reads them through UpdateValue.
            isNewDriveTime = newDriveTime;
            DataArray = data;

            if (DataArray != null)
            {
                timeStamp = DataArray.FirstOrDefault(x => x.TimeStamp != null)?.TimeStamp;
            }
            try
            {
                var parameters = new UriParameter
                {
                    Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                    Type = type
                };

                var (responseModel, responseStatus) = await
                            MiddlewareRequest.GetFromMiddleware<TravelFieldsResponseModel>("travel/FieldsOfTripTimes", parameters, true);

                if (responseStatus == HttpStatusCode.OK)
                {
                    CreateFields(responseModel, loadingError);
                }
                else
                {
                    // Throwing here sends a non-OK status to the catch block below. Its text
                    // starts with "Failed middleware", which the case-insensitive check below
                    // matches.
                    throw new Exception($"Failed middleware request {"travel/FieldsOfTripTimes"} / [{responseStatus}]");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                Action callback = null;
                // A request error other than the JSON/backend code gets a callback, passed with
                // the message, that logs the user out and returns to login.
                if (ex is XHRErrorException e && e.ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
                {
                    callback = () =>
                        SessionHandling.Instance.LogOutAndReturnToLogin(true);
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Middleware failures and Flurl HTTP exceptions show the generic connection
                    // text. Any other exception shows its own message under the same title.
                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this,
                        ex.Message.StartsWith("Failed Middleware", true, CultureInfo.InvariantCulture)
                        || ex is Flurl.Http.FlurlHttpException
                            ? new Message { Title = "Verbindungsfehler", TitleId = 31, Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen", TextId = 32, ConfirmText = "OK", ConfirmTextId = 24 }
                            : new Message { Title = "Verbindungsfehler", TitleId = 31, Text = ex.Message, ConfirmText = "OK", ConfirmTextId = 24 },
                        callback);
                });
                LoadingWorked = false;
                loadingError?.Invoke(ex);
            }
        }

        /// <summary>
        /// Each entry field becomes an element that is pre-filled and then added to "section"
        /// before the section is inflated. On any exception, loading is marked failed, the default
        /// error message is shown and errorAction is called.
        /// </summary>
        public void CreateFields(TravelFieldsResponseModel model, System.Action<Exception> errorAction = null)
        {
            try
            {
                foreach (var field in model.EntryFields)
                {
                    var element = DisplayElementFactory.GetDisplayElement(field, true, false);
                    UpdateValue(element);
                    Add(element, "section");
                };

                InflateElements("section");
                LoadingWorked = true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                LoadingWorked = false;
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, defaultErrorMessage, null);
                errorAction?.Invoke(ex);
            }
        }

        private void UpdateValue(DisplayElement element)
        {
            if (DataArray != null && DataArray.Count > 0)
            {
                // The first data model the element matches supplies the values. An empty
                // DisplayValue is not copied, but Value is always copied, even when it is null.
                var model = DataArray.FirstOrDefault(x => element.Matches(x));
                if (model != null)
                {
                    var value = model.DisplayValue;
                    if (!String.IsNullOrEmpty(value))
                    {
                        element.DisplayValue = value;

                    }
                    element.Value = model.Value;
                }

                // This applies only when an existing entry is edited. For example, an entry with
                // start 07:30 and no end, opened at 09:05, gets "zeitbis" = "09:05".
                if (element is TimeInputElement tie && tie.Name == "zeitbis" && String.IsNullOrEmpty(tie.Value) && !isNewDriveTime)
                {
                    tie.Value = DateTime.Now.ToString("HH:mm");
                }
            }
            else
            {
                // For a new entry, "art" defaults to the first pick-list item and "zeitvon"
                // defaults to the current time.
                if (element is PickerInputElement pickerElement && pickerElement.Name == "art")
                {
                    if (pickerElement.PickList != null && pickerElement.PickList.Count > 0)
                    {
                        pickerElement.Value = pickerElement.PickList[0].Value;
                    }
                }
                else if (element is TimeInputElement tie && tie.Name == "zeitvon")
                {
                    tie.Value = DateTime.Now.ToString("HH:mm");
                }
            }
        }

        public void Refresh()
        {
            // Only Value is reset from the data; DisplayValue is left unchanged. An element with
            // no matching model gets null.
            if (DataArray != null && DataArray.Count > 0)
            {
                foreach (var element in displayElements.Values)
                {
                    element.Value = DataArray.FirstOrDefault(x => element.Matches(x))?.Value;
                }
            }
        }

        public void FinishDriveTime()
        {
            var zeitBisElement = displayElements.FirstOrDefault(x => x.Key.Name == "zeitbis");
            // Unlike OnAppearing, this fills the end time only when it is null, so an empty string
            // is left as it is.
            if (zeitBisElement.Key.Value == null)
                zeitBisElement.Key.Value = DateTime.Now.ToString("HH:mm");
        }

        #endregion

    }
}
