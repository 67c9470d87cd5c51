/*
 * Builds the editable form for one travel section, prefilled from earlier entries. Init takes the
 * earlier values as DataArray and remembers their country. It then fetches the field definitions
 * from "travel/FieldsOfTripHistory" and hands them to CreateFields. CreateFields makes one element
 * per field and prefills it through UpdateValue. It adds each element to "section" and keeps the
 * country, date and time elements, which the public accessors read. The "ort" field becomes a
 * type-ahead element whose edits and chosen suggestions write into the "ziel" element. Values
 * appends the effective country so that a later Init can recover it.
 */
using System;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.Display;

using StaffApp.UIElements;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using StaffApp.Models;
using StaffApp.Models.Travel;

namespace StaffApp
{
    public class TravelSectionInputPage : InputPage
    {
        public string DateStringFrom { get; set; } = null;
        public string TimeStringFrom { get; set; } = null;

        private DisplayElement destinationFieldElement;

        protected DisplayElement dateFromDisplay = null;
        protected DisplayElement dateToDisplay = null;
        protected DisplayElement timeFromDisplay = null;
        protected DisplayElement timeToDisplay = null;
        protected DisplayElement countryDisplay = null;

        public string OldFromDate { get; set; } = "";
        public string OldToDate { get; set; } = "";
        public string OldFromTime { get; set; } = "";
        public string OldCountry { get; set; } = "";

        public string FromDate => dateFromDisplay?.Value;
        public string ToDate => dateToDisplay?.Value;
        public string FromTime => timeFromDisplay?.Value;
        /// <summary>
        /// An input element for "land" supplies the country directly. Otherwise, including when no
        /// "land" field exists, OldCountry is used, or the logged-on user's TripCountry when
        /// OldCountry is empty.
        /// </summary>
        public string Country => countryDisplay is InputElement ? countryDisplay.Value : string.IsNullOrEmpty(OldCountry) ? SessionHandling.Instance?.LoggedOnUser?.TripCountry : OldCountry;

        public override System.Collections.Generic.List<StaffApp.Models.DisplayfieldModel> Values
        {
            get
            {
                var values = base.Values;
                // The extra entry is named "countryCodeInternalField", which Init reads back when
                // the data has no "land" value.
                values.Add(new DisplayfieldModel(){Value = Country, Name = "countryCodeInternalField"});
                return values;
            }
            set => base.Values = value;
        }

        public ToolbarItem DeleteItem { get; set; }

        public TravelSectionInputPage() : base()
        {
        }

        public async Task Init(string type = "", List<DisplayfieldModel> data = null, Action<Exception> loadingError = null)
        {
            DataArray = data;

            if(DataArray != null)
            {
                // "land" is preferred; an empty result falls back to "countryCodeInternalField".
                // If neither exists, OldCountry keeps its empty default.
                var oldCountry = DataObjects.Refund.GetValue(DataArray, "land");
                if (string.IsNullOrEmpty(oldCountry))
                {
                    oldCountry = DataObjects.Refund.GetValue(DataArray, "countryCodeInternalField");
                }
                if (oldCountry != null)
                {
                    OldCountry = oldCountry;
                }
            }

            try
            {
                var uriParams = new Com.Sage.AllaRix.Reusable.HttpServiceClient.Models.UriParameter()
                {
                    Session = Com.Sage.AllaRix.Reusable.SessionManagement.SessionHandling.Instance.LoggedOnUser.UserSession,
                    Type = type
                };
                var (responseModel, responseCode) = await MiddlewareRequest.GetFromMiddleware<TravelFieldsResponseModel>("travel/FieldsOfTripHistory", uriParams);
                // CreateFields catches its own exceptions and reports them through loadingError,
                // so the catch below handles failures of the request and session access.
                CreateFields(responseModel, loadingError);

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                Action callback = null;
                
                // As on the display page, only XHR errors other than the JSON or backend code log
                // the user out once the message is confirmed.
                if(ex is Com.Sage.AllaRix.Reusable.Exceptions.XHRErrorException e && e.ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
                {
                    callback = () => SessionHandling.Instance.LogOutAndReturnToLogin(true);
                }
                Device.BeginInvokeOnMainThread(() => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message() { Title = "Verbindungsfehler", TitleId = 31, Text = ex.Message, ConfirmText = "OK", ConfirmTextId = 24 }, callback));
                LoadingWorked = false;
                loadingError?.Invoke(ex);
            }
        }

        public void Refresh()
        {
            // Each element's value is replaced by its matching DataArray entry, or set to null
            // when none matches. A null or empty DataArray changes nothing.
            if (DataArray != null && DataArray.Count > 0)
            {
                foreach (var element in displayElements.Values)
                {
                    element.Value = DataArray.FirstOrDefault(x => element.Matches(x))?.Value;
                }
            }
        }

        public void CreateFields(TravelFieldsResponseModel response, Action<Exception> errorAction = null)
        {
            try
            {
                foreach (var field in response.EntryFields)
                {
                    DisplayElement display;
                    // "ort" becomes a type-ahead element, and it is required only when the
                    // definition says exactly "yes".
                    if ("ort" == field.Name)
                    {
                        var typeAheadElement = UIElements.DisplayElementFactory.CreateTypeAheadElement(field);
                        typeAheadElement.LabelText = field.Label;
                        typeAheadElement.Name = field.Name;
                        if (field.Required == "yes")
                        {
                            typeAheadElement.Required = true;
                        }
                        display = typeAheadElement;
                    }
                    else
                    {
                        display = UIElements.DisplayElementFactory.GetDisplayElement(field, true);
                    }
                    AddTypeAheadListenerForOrt(field, display);
                    RememberDestinationElement(field, display);
                    // Elements are prefilled before Add, so they enter the section with their
                    // earlier or default values.
                    UpdateValue(display);

                    Add(display, "section");

                    switch (field.Name)
                    {
                        case "land":
                            countryDisplay = display;
                            break;
                        case "datvon":
                            dateFromDisplay = (display);
                            break;
                        case "datbis":
                            dateToDisplay = (display);
                            // Once an end date is entered, an end time element that is still empty
                            // gets the current time as "HH:mm".
                            if (dateToDisplay != null && dateToDisplay is DateInputElement dateToDisplayElement)
                            {
                                dateToDisplayElement.OnChangedAction = () =>
                                {
                                    if (!string.IsNullOrEmpty(dateToDisplay.Value) && timeToDisplay != null && string.IsNullOrEmpty(timeToDisplay.Value))
                                    {
                                        timeToDisplay.Value = DateTime.Now.ToString("HH:mm");
                                    }
                                };
                            }
                            break;
                        case "zeitvon":
                            timeFromDisplay = (display);
                            break;
                        case "zeitbis":
                            timeToDisplay = (display);
                            break;
                        default:
                            break;
                    }
                }

                InflateElements("section");
                LoadingWorked = true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                LoadingWorked = false;
                // Errors while building are logged and shown with the page's default error
                // message. LoadingWorked stays false, and errorAction receives the exception.
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, defaultErrorMessage);
                errorAction?.Invoke(ex);
            }

        }

        /// <summary>
        /// Keeps the element for "ziel" so the "ort" handlers can write to it; with several "ziel"
        /// fields, the last one wins.
        /// </summary>
        private void RememberDestinationElement(InputfieldModel field, DisplayElement fieldElement)
        {
            if("ziel" == field.Name)
            {
                destinationFieldElement = fieldElement;
            }
        }

        private void AddTypeAheadListenerForOrt(InputfieldModel field, DisplayElement fieldElement)
        {
            if ("ort" == field.Name)
            {
                if (fieldElement is TypeAheadInputElement typeAhead)
                {
                    // The destination is rewritten only if it is non-empty and still equals the
                    // text after the first space of the old entry's label. For example, old label
                    // "A1 Hamburg" with destination "Hamburg" qualifies, while a destination typed
                    // by hand stays. If the new value matches no entry by value or label, the
                    // destination is cleared.
                    typeAhead.OnChangedAction = () =>
                    {
                        if (destinationFieldElement != null && !string.IsNullOrEmpty(destinationFieldElement.Value))
                        {
                            // Set to nothing if entry has been removed from pick list
                            var oldValueEntry = typeAhead.PickList.Find(x => typeAhead.OldValue == x.Value || typeAhead.OldValue == x.Label);

                            if (oldValueEntry != null)
                            {
                                // A label without a space gives -1, so Substring(0) compares
                                // against the whole label.
                                var oldDestination = oldValueEntry.Label.IndexOf(' ');
                                if (destinationFieldElement.Value == oldValueEntry.Label.Substring(oldDestination + 1))
                                {
                                    var valueEntry = typeAhead.PickList.Find(x => typeAhead.Value == x.Value);
                                    if (valueEntry == null)
                                    {
                                        valueEntry = typeAhead.PickList.Find(x => typeAhead.Value == x.Label);
                                    }

                                    if (valueEntry == null)
                                    {
                                        destinationFieldElement.Value = "";
                                    }
                                    // Set destination only if value is matching a pickLists entry's label or value
                                    else
                                    {
                                        // This cannot be null here, because valueEntry was already
                                        // found by value or by label.
                                        var entry = typeAhead.PickList.Find(x => typeAhead.Value == x.Value || typeAhead.Value == x.Label);

                                        var destinationIndex = entry.Label.IndexOf(' ');
                                        // The part after the first space is used, e.g. "A1
                                        // Hamburg" gives "Hamburg". A label with no space, or
                                        // ending in its first space, is used whole.
                                        if (destinationIndex != -1 && destinationIndex + 1 < entry.Label.Length)
                                        {
                                            destinationFieldElement.Value = entry.Label.Substring(destinationIndex + 1);
                                        }
                                        else
                                        {
                                            destinationFieldElement.Value = entry.Label;
                                        }
                                    }
                                }
                            }
                        }
                    };
                    // Choosing a suggestion fills the destination too, but only through
                    // UpdateDestinationFieldElement.
                    typeAhead.SuggestionChosenListener += UpdateDestinationFieldElement;
                }
            }
        }

        /// <summary>
        /// Fills the destination from a chosen suggestion only when the destination is still empty.
        /// It takes the text after the first space, or the whole label when there is no usable
        /// remainder.
        /// </summary>
        private void UpdateDestinationFieldElement(PickListEntry entry)
        {
            if (destinationFieldElement != null)
            {
                if(string.IsNullOrEmpty(destinationFieldElement.Value))
                {
                    var destinationIndex = entry.Label.IndexOf(' ');
                    if (destinationIndex != -1 && destinationIndex + 1 < entry.Label.Length)
                    {
                        destinationFieldElement.Value = entry.Label.Substring(destinationIndex + 1);
                    }
                    else
                    {
                        destinationFieldElement.Value = entry.Label;
                    }
                }
            }
        }

        private void UpdateValue(DisplayElement element)
        {
            // The end date always starts empty and is not prefilled even when required, so only a
            // matching earlier entry below can give it a value.
            if(element is DateInputElement dateElement && dateElement.Name == "datbis")
            {
                dateElement.IsPrefilledWhenRequired = false;
                dateElement.Value = null;
            }
            if(DataArray != null && DataArray.Count > 0)
            {
                // The first matching entry sets Value, and also DisplayValue when that text is
                // non-empty. Its value is kept as the old value for country, start date, end date
                // or start time; the end time is not kept.
                var lastData = DataArray.FirstOrDefault(x => element.Matches(x));
                if(lastData != null)
                {
                    var displayValue = lastData.DisplayValue;
                    if(!string.IsNullOrEmpty(displayValue))
                    {
                        element.DisplayValue = displayValue;
                    }

                    var value = lastData.Value;
                    element.Value = value;
                    switch(element.Name)
                    {
                        case "land":
                            OldCountry = value;
                            break;
                        case "datvon":
                            OldFromDate = value;
                            break;
                        case "datbis":
                            OldToDate = value;
                            break;
                        case "zeitvon":
                            OldFromTime = value;
                            break;
                    }
                }
                else if(element.Name == "land")
                {
                    // A "land" field with no earlier entry shows OldCountry, taken from
                    // "countryCodeInternalField" or left empty, with its display text cleared.
                    element.DisplayValue = "";
                    element.Value = OldCountry;
                }
            }
            else
            {
                // Without earlier data, the start date comes from DateStringFrom when set. The
                // start time comes from TimeStringFrom, or the current time as "HH:mm".
                if(element is DateInputElement dE && dE.Name == "datvon" && !string.IsNullOrEmpty(DateStringFrom))
                {
                    dE.Value = DateStringFrom;
                }
                else if(element is TimeInputElement tE && tE.Name == "zeitvon")
                {
                    tE.Value = string.IsNullOrEmpty(TimeStringFrom) ? DateTime.Now.ToString("HH:mm") : TimeStringFrom;
                }
            }
        }
    }
}
