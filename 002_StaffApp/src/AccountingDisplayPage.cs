/*
 * Builds a read-only page that shows the fields of one accounting record. Init asks the middleware
 * endpoint expense/FieldsOfAccounting for the field definitions of the given accounting type and,
 * on an OK status, hands them to CreateFields. CreateFields turns each definition into a display
 * element and fills it from the Data model through UpdateValue. It adds only visible fields that
 * end up with a value, then inflates the "accounting" group. A load failure sets LoadingWorked to
 * false, shows a message and passes the exception to the optional callback.
 */
using System;
using System.Threading.Tasks;
using StaffApp.Models.Accounting;
using StaffApp.Models.Refund;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using System.Net;
using Com.Sage.AllaRix.Reusable.Logging;
using Xamarin.Forms;
using Com.Sage.AllaRix.Reusable.Display;
using Flurl.Http;
using System.Globalization;
using Com.Sage.AllaRix.Reusable.Exceptions;
using StaffApp.UIElements;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.Localization;
using static StaffApp.DataObjects.Refund;

namespace StaffApp
{
    /// <summary>An accounting display page.</summary>
    public class AccountingDisplayPage : InputPage
    {
        /// <summary>
        /// Accounting type passed to Init; it is sent as the request type, and in CreateFields it
        /// decides whether the "land" field is forced read-only.
        /// </summary>
        private string accountingType;

        /// <summary>Gets the data.</summary>
        /// <value>The data.</value>
        public AccountingModel Data { get; set; } = null;

        /// <summary>Constructor.</summary>
        public AccountingDisplayPage()
        {
            // Hides the continue and Aux1 actions on this display page.
            ContinueIsVisible = false;
            Aux1IsVisible = false;
        }

        /// <summary>Initializes this object.</summary>
        /// <param name="type">                 (Optional) The type.</param>
        /// <param name="data">                 (Optional) The data.</param>
        /// <param name="loadingError">         (Optional) The loading error.</param>
        /// <returns>An asynchronous result.</returns>
        public async Task Init(string type = "spesen", AccountingModel data = null, Action<Exception> loadingError = null)
        {
            // Both fields are set before the request because CreateFields and UpdateValue read
            // them once the response arrives.
            accountingType = type;
            Data = data;
            var uriParameter = new UriParameter
            {
                Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                Type = accountingType
            };
            try
            {
                (var responseModel, HttpStatusCode responseStatus) = await MiddlewareRequest.GetFromMiddleware<AccountingFieldsResponseModel>("expense/FieldsOfAccounting", uriParameter, true);

                // Any status other than OK becomes an exception whose message starts with "Failed
                // Middleware", so the catch below shows the fixed connection text instead of the
                // raw message.
                if (responseStatus == HttpStatusCode.OK)
                {
                    CreateFields(responseModel, loadingError);
                }
                else
                {
                    throw new Exception($"Failed Middleware Request {"expense/FieldsOfAccounting"} [{responseStatus}]");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                Action callback = null;
                // An XHRErrorException with an error code other than xhrErrorJsonOrBackend gets a
                // callback, handed to the message display, that logs the user out and returns to
                // the login.
                if (e is XHRErrorException xhr && xhr.ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
                {
                    callback = () => SessionHandling.Instance.LogOutAndReturnToLogin(true);
                }
                // The message is posted to the main thread. Messages starting with "Failed
                // Middleware" (case-insensitive) and FlurlHttpException get the fixed server text
                // with TextId 32, while other exceptions show their own message.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this,
                    e.Message.StartsWith("Failed Middleware", true, CultureInfo.InvariantCulture) || e is FlurlHttpException
                        ? new Message { Title = "Verbindungsfehler", TitleId = 31, Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen", TextId = 32, ConfirmText = "OK", ConfirmTextId = 24 }
                        : new Message { Title = "Verbindungsfehler", TitleId = 31, Text = e.Message, ConfirmText = "OK", ConfirmTextId = 24 }
                        , callback));
                LoadingWorked = false;
                loadingError?.Invoke(e);
            }
        }

        /// <summary>Creates the fields.</summary>
        /// <param name="response">    The response.</param>
        /// <param name="errorAction"> (Optional) The error action.</param>
        public void CreateFields(AccountingFieldsResponseModel response, Action<Exception> errorAction = null)
        {
            try
            {
                // For the "spesen" type the "land" definition is made read-only before the element
                // is built, so the factory sees the changed flag.
                foreach (var resultObject in response.Eingabefelder)
                {
                    if ("spesen" == accountingType)
                    {
                        //Hardcoded
                        if ("land" == resultObject.Name)
                        {
                            resultObject.Readonly = "yes";
                        }
                    }
                    var element = DisplayElementFactory.GetDisplayElement(resultObject, true, true);
                    // Hidden fields are skipped. A visible field joins the "accounting" group only
                    // when UpdateValue gave it a non-empty value, so empty fields do not appear on
                    // this page.
                    if (resultObject.Hidden != "yes")
                    {
                        UpdateValue(element);
                        if (!string.IsNullOrEmpty(element.Value))
                        {
                            Add(element, "accounting");
                        }
                    }
                }
                // Runs once after the loop so all added elements are inflated together;
                // LoadingWorked becomes true only if nothing above threw.
                InflateElements("accounting");
                LoadingWorked = true;
            }
            catch (Exception e)
            {
                // An error while building any field stops the whole page: the default error
                // message is shown, and errorAction, which Init fills with its loadingError, gets
                // the exception.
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
            string propertyName = element.Name;
            // Looks up the property of Data whose JSON name equals the element name.
            var value = Data.GetJsonProperty(propertyName);
            // Booleans are shown as the localized Ja or Nein texts; any other non-string value
            // uses ToString, and a missing property leaves the value empty.
            element.Value = value is string s
                ? s
                : value is bool bValue
                ? bValue
                    ? Language.GetTextById(407, "Ja")
                    : Language.GetTextById(408, "Nein")
                : value?.ToString();
            // For a filled value the shown text comes from a companion property. A name with an
            // underscore after its first character drops its last suffix, so "abc_x" reads "abc";
            // a name without one appends "_besch", so "abc" reads "abc_besch". A null result falls
            // back to Value.
            if (!string.IsNullOrEmpty(element.Value))
            {
                try
                {
                    var lastIndex = element.Name.LastIndexOf("_");
                    element.DisplayValue =
                        (lastIndex > 0
                        ? (string)Data.GetJsonProperty(propertyName.Remove(lastIndex))
                        : (string)Data.GetJsonProperty(propertyName + "_besch")) ?? element.Value;
                }
                catch
                {
                    // A companion value that is not a string makes the cast throw; the display
                    // text then falls back to the raw Value, and only an info entry is logged.
                    element.DisplayValue = element.Value;
                    Logger.Info("Description for Property not found");
                }
            }
        }
    }
}
