/*
 * Shows a read-only view of one travel section. Init stores the given model in Data, fetches the
 * field definitions for the given type from the middleware endpoint "travel/FieldsOfTripHistory"
 * and passes them to CreateFields. For each field, CreateFields reads the JSON property of the
 * same name from Data, builds a display element and adds it to the "section" group. Date fields
 * carry their matching time into their display text, and other fields look up a description
 * property. Load failures are logged, shown as a message on the main thread and passed to the
 * caller's callback.
 */
using System;
using System.Threading.Tasks;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.Localization;
using StaffApp.Models;
using StaffApp.Models.Refund;

namespace StaffApp
{
    public class TravelSectionDisplayPage : StaffApp.UIElements.InputPage
    {
        public TravelSectionModel Data { get; set; } = null;

        public TravelSectionDisplayPage() : base()
        {
            // The page only displays values, so the continue and auxiliary actions are hidden.
            ContinueIsVisible = false;
            Aux1IsVisible = false;
        }

        public async Task Init(string type = "", TravelSectionModel data = null, Action<Exception> loadingError = null)
        {
            Data = data;
            try
            {
                var uriParams = new Com.Sage.AllaRix.Reusable.HttpServiceClient.Models.UriParameter()
                {
                    Session = Com.Sage.AllaRix.Reusable.SessionManagement.SessionHandling.Instance.LoggedOnUser.UserSession,
                    Type = type
                };
                var (responseModel, responseCode) = await MiddlewareRequest.GetFromMiddleware<Models.Travel.TravelFieldsResponseModel>("travel/FieldsOfTripHistory", uriParams);
                CreateFields(responseModel);

            }
            catch (Exception ex)
            {
                Com.Sage.AllaRix.Reusable.Logging.Logger.Error(ex);
                Action callback = null;

                // Only an XHRErrorException whose code differs from
                // MiscConstants.xhrErrorJsonOrBackend gets a callback that logs the user out and
                // returns to login; any other exception just shows the message.
                if (ex is Com.Sage.AllaRix.Reusable.Exceptions.XHRErrorException e && e.ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
                {
                    callback = () => Com.Sage.AllaRix.Reusable.SessionManagement.SessionHandling.Instance.LogOutAndReturnToLogin(true);
                }
                // Only showing the message is posted to the main thread; LoadingWorked and the
                // caller's callback are set at once, without waiting for the message.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Com.Sage.AllaRix.Reusable.Display.MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Com.Sage.AllaRix.Reusable.Display.Message() { Title = "Verbindungsfehler", TitleId = 31, Text = ex.Message, ConfirmText = "OK", ConfirmTextId = 24 }, callback));
                LoadingWorked = false;
                loadingError?.Invoke(ex);
            }
        }

        public void CreateFields(StaffApp.Models.Travel.TravelFieldsResponseModel model)
        {
            foreach (var f in model.EntryFields)
            {
                // The time fields get no element of their own, because the "datvon" and "datbis"
                // cases below append them to the date text.
                if ("zeitvon" != f.Name && "zeitbis" != f.Name)
                {
                    var element = UIElements.DisplayElementFactory.GetDisplayElement(f, false, true);
                    // The value is the Data property named exactly like the field.
                    var value = Data.GetJsonProperty<TravelSectionModel>(f.Name) as object;
                    // Booleans are shown as localized yes or no text. A null property value leaves
                    // the value empty.
                    element.Value = value is string stringValue ? stringValue : value is bool boolValue ? (boolValue ? Language.GetTextById(407, "Ja") : Language.GetTextById(408, "Nein")) : value?.ToString();

                    switch (f.Name)
                    {
                        case "datvon":
                            // This is plain concatenation, so a null date or time becomes empty
                            // text; with both null the result is a single space, which still
                            // passes the emptiness check below.
                            element.DisplayValue = Data.GetJsonProperty<TravelSectionModel>(f.Name) + " " + Data.GetJsonProperty<TravelSectionModel>("zeitvon");
                            break;
                        case "datbis":
                            element.DisplayValue = Data.GetJsonProperty<TravelSectionModel>(f.Name) + " " + Data.GetJsonProperty<TravelSectionModel>("zeitbis");
                            break;
                        default:
                            // A field with no value keeps whatever DisplayValue the factory gave
                            // it, so it is usually dropped by the check before Add.
                            if (string.IsNullOrEmpty(element.Value))
                            {
                                break;
                            }
                            var name = f.Name;
                            try
                            {
                                // A name with an underscore after its first character reads the
                                // property named by the part before the last underscore, e.g.
                                // "kst_nr" reads "kst". Any other name reads name plus "_besch",
                                // e.g. "kst" reads "kst_besch". A null description falls back to
                                // the raw value.
                                var descIndex = element.Name.LastIndexOf("_");
                                element.DisplayValue = (descIndex > 0 ? (string)Data.GetJsonProperty<TravelSectionModel>(name.Remove(descIndex)) : (string)Data.GetJsonProperty<TravelSectionModel>(name + "_besch")) ?? element.Value;
                            }
                            catch
                            {
                                // This is reached when the lookup throws or the property is not a
                                // string; the raw value is shown instead.
                                element.DisplayValue = element.Value;
                                Com.Sage.AllaRix.Reusable.Logging.Logger.Info("Description for Property not found");
                            }
                            break;
                    }

                    // Only elements with non-empty display text are added to the section.
                    if (!string.IsNullOrEmpty(element.DisplayValue))
                    {
                        Add(element, "section");
                    }
                }
            }
            // The elements are inflated once, after all of them are added, and success is flagged
            // only after that.
            InflateElements("section");
            LoadingWorked = true;
        }
       
    }
}
