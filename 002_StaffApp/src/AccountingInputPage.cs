/*
 * Builds the editable page for an accounting entry, prefilled from a list of DisplayfieldModel
 * values. Init requests the field definitions for the accounting type from
 * expense/FieldsOfAccounting and passes an OK response to CreateFields. CreateFields builds one
 * input element per field, remembers the "land" element, and adds every visible field to the
 * "accounting" group with its value from DataArray. Refresh later copies DataArray values back
 * into the shown elements. The Values getter adds the "belnr" entry to what the base page returns,
 * plus "land" when no land element was built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using StaffApp.UIElements;
using StaffApp.Models;
using StaffApp.Models.Accounting;
using StaffApp.DataObjects;
using Xamarin.Forms;
using Flurl.Http;
using Com.Sage.AllaRix.Reusable.Exceptions;
using System.Globalization;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;

namespace StaffApp
{
    /// <summary>An accounting input page.</summary>
    public class AccountingInputPage : InputPage
    {
        /// <summary>
        /// Accounting type from Init; it is sent with the request and, when "spesen", makes the
        /// "land" field read-only.
        /// </summary>
        private string accountingType;

        /// <summary>Gets or sets the values.</summary>
        /// <value>The values.</value>
        public override List<DisplayfieldModel> Values
        {
            get
            {
                // The base list is extended with entries taken directly from DataArray;
                // AddIfNotNull leaves out any model DataArray does not contain.
                var displayList = base.Values;
                if (DataArray != null)
                {
                    displayList.AddIfNotNull(DataArray.FindModel("belnr"));
                    // "land" comes from DataArray only when CreateFields built no land element, so
                    // it is not added a second time.
                    if (countryDisplay == null)
                    {
                        displayList.AddIfNotNull(DataArray.FindModel("land"));
                    }
                }
                return displayList;
            }
            set => base.Values = value;
        }

        /// <summary>Initializes this object.</summary>
        /// <param name="type">                 (Optional) The type.</param>
        /// <param name="data">                 (Optional) Information describing the.</param>
        /// <param name="loadingError">         (Optional) The loading error.</param>
        /// <returns>An asynchronous result.</returns>
        public async Task Init(string type = "spesen", List<DisplayfieldModel> data = null, Action<Exception> loadingError = null)
        {
            accountingType = type;
            // DataArray is set before the request because UpdateValue reads it while CreateFields
            // runs.
            DataArray = data;
            try
            {
                var uriParameter = new UriParameter
                {
                    Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                    Type = accountingType
                };
                (var responseModel, HttpStatusCode responseStatus) = await MiddlewareRequest.GetFromMiddleware<AccountingFieldsResponseModel>("expense/FieldsOfAccounting", uriParameter, true);

                if (responseStatus == HttpStatusCode.OK)
                {
                    CreateFields(responseModel, loadingError);
                }
                else
                {
                    // A non-OK status is thrown as a "Failed Middleware" exception, which the
                    // catch below turns into the fixed connection-error message.
                    throw new Exception($"Failed Middleware Request {"expense/FieldsOfAccounting"} [{responseStatus}]");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                Action callback = null;
                // An XHRErrorException with any code other than xhrErrorJsonOrBackend attaches a
                // logout-and-return-to-login callback to the message.
                if (e is XHRErrorException xhr && xhr.ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
                {
                    callback = () => SessionHandling.Instance.LogOutAndReturnToLogin(true);
                }
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this,
                    e.Message.StartsWith("Failed Middleware", true, CultureInfo.InvariantCulture) || e is FlurlHttpException
                        ? new Message { Title = "Verbindungsfehler", TitleId = 31, Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen", TextId = 32, ConfirmText = "OK", ConfirmTextId = 24 }
                        : new Message { Title = "Verbindungsfehler", TitleId = 31, Text = e.Message, ConfirmText = "OK", ConfirmTextId = 24 }
                        , callback));
                // Marks the load as failed after the message is queued, then hands the exception
                // to the caller's callback.
                LoadingWorked = false;
                loadingError?.Invoke(e);
            }
        }
        /// <summary>
        /// Set by CreateFields to the element built for "land", even when that field is hidden; it
        /// stays null when the response has no land field, which makes Values add land from
        /// DataArray.
        /// </summary>
        DisplayElement countryDisplay = null;
        /// <summary>Refreshes this object.</summary>
        public void Refresh()
        {
            // A null or empty DataArray leaves the elements as they are. Otherwise each element
            // takes the value of its first matching model, and an element with no match is set to
            // null.
            if (DataArray != null && DataArray.Count > 0)
            {
                foreach (var displayElement in displayElements.Values)
                {
                    displayElement.Value = DataArray.FirstOrDefault(x => displayElement.Matches(x))?.Value;
                }
            }
        }

        /// <summary>Creates the fields.</summary>
        /// <param name="response">    The response.</param>
        public void CreateFields(AccountingFieldsResponseModel response, Action<Exception> errorAction = null)
        {
            try
            {
                foreach (var resultObject in response.Eingabefelder)
                {
                    if ("spesen" == accountingType)
                    {
                        //Hardcoded
                        if ("land" == resultObject.Name)
                        {
                            // For "spesen" the "land" definition is made read-only before the
                            // factory builds its element.
                            resultObject.Readonly = "yes";
                        }
                    }
                    // The third factory argument is false here, where the display page passes
                    // true.
                    var element = DisplayElementFactory.GetDisplayElement(resultObject, true, false);
                    if("land" == resultObject.Name)
                    {
                        countryDisplay = element;
                    }
                    // Every visible field is added even when its value is empty, so empty fields
                    // still appear here to be filled in.
                    if (resultObject.Hidden != "yes")
                    {
                        UpdateValue(element);
                        Add(element, "accounting");
                    }
                }
                // Inflates all added elements once after the loop; LoadingWorked becomes true only
                // if no field threw.
                InflateElements("accounting");
                LoadingWorked = true;
            }
            catch (Exception e)
            {
                // Any failure while building fields aborts the page, shows the default message and
                // passes the exception to errorAction.
                Logger.Error(e);
                LoadingWorked = false;
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, defaultErrorMessage);
                errorAction?.Invoke(e);
            }
        }

        /// <summary>Updates the value described by element.</summary>
        /// <param name="element">The element.</param>
        private void UpdateValue(DisplayElement element)
        {
            if (DataArray != null && DataArray.Count > 0)
            {
                // Uses the first model the element matches; with no match the element keeps its
                // current values.
                var value = DataArray.FirstOrDefault(x => element.Matches(x));

                if (value != null)
                {
                    // DisplayValue is replaced only by a non-empty value, while Value is copied
                    // even when empty, so an empty model clears Value without touching
                    // DisplayValue.
                    if (!string.IsNullOrEmpty(value.Value))
                    {
                        element.DisplayValue = value.Value;
                    }

                    element.Value = value.Value;
                }
            }
        }
    }
}
