/*
 * Drives an input page that creates or edits one time booking. Init records the selected day and
 * row id, then loads the field definitions from the middleware "time/MyTimeFields" endpoint, and
 * FillCategories turns them into display elements sorted into two name-keyed dictionaries. For an
 * existing row, GetTimeBookingPair then fetches the stored values, and OnTimeBookingPairReceived
 * writes them into those same elements. ValuesAsJArray reads the dictionaries back into one JSON
 * object for saving. Type-ahead fields that depend on the project get their filter from the
 * "projekt" element, and UI changes are posted to the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using StaffApp.Models.Time;
using StaffApp.UIElements;

namespace StaffApp
{
    public class MyTimeBookingInputPage : InputPage
    {
        /// <summary>
        /// Must be set before the fields are built: it becomes the "keydate" of the pickers and the
        /// initial value of the "datum" field, which is why Init assigns it before fetching.
        /// </summary>
        private DateTime selectedDay;

        /// <summary>
        /// Builds a single JSON object: rowid and genid (empty string when null), then each
        /// nullable property's value or "" when its element or value is null, then each
        /// default-value property, which falls back to "no". For example, "vortag" never supplied
        /// by field list or booking gives "vortag": "no". JObject.Add throws on a repeated name, so
        /// the keys of both dictionaries must differ from each other and from rowid and genid.
        /// </summary>
        public JArray ValuesAsJArray
        {
            get
            {
                JObject jObject = new JObject
                {
                    {"rowid", RowID ?? ""},
                    {"genid", genID ?? ""},
                };

                foreach(KeyValuePair<string, DisplayElement> pair in nullableProperties)
                {
                    jObject.Add(pair.Key, pair.Value?.Value ?? "");
                }

                foreach (KeyValuePair<string, DisplayElement> pair in defaultValueProperties)
                {
                    jObject.Add(pair.Key, pair.Value?.Value ?? "no");
                }

                return new JArray { jObject };
            }
        }

        /// <summary>
        /// Holds every server field whose name is not one of the default-value keys, including
        /// hidden ones, so their values are still serialized.
        /// </summary>
        private readonly Dictionary<string, DisplayElement> nullableProperties = new Dictionary<string, DisplayElement>();
        /// <summary>
        /// Three preset keys that stay null until FillCategories or OnTimeBookingPairReceived puts
        /// an element there; a null entry is sent as "no".
        /// </summary>
        private readonly Dictionary<string, DisplayElement> defaultValueProperties = new Dictionary<string, DisplayElement>
        {
            { "vormerk", null },
            { "vortag", null},
            { "folgetag", null},
        };

        /// <summary>
        /// Null for a new booking; set by Init when editing and sent back as "rowid".
        /// </summary>
        public string RowID = null;
        /// <summary>
        /// Taken from the "genid" property of the booking-pair response and sent back unchanged;
        /// cleared when Init starts a new entry.
        /// </summary>
        private string genID = null;

        public ToolbarItem DeleteItem { get; set; } = null;


        /// <summary>
        /// Any non-null rowId, even an empty one, adds the delete item, while only a non-empty one
        /// is kept as RowID. Fields are fetched on first use; later, a null rowId just resets the
        /// values, and any other rowId (including "") fetches the fields again.
        /// </summary>
        public virtual async System.Threading.Tasks.Task Init(DateTime selectedDay, string rowId = null)
        {
            if (rowId != null && DeleteItem != null)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => ToolbarItems.Add(DeleteItem));
            }
            
            this.selectedDay = selectedDay;

            // An empty rowId is treated like a new entry, which clears any earlier ids.
            if (!string.IsNullOrEmpty(rowId))
            {
                RowID = rowId;
            }
            else
            {
                RowID = null;
                genID = null;
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Title = Language.GetTextById(313, "Neue Zeitbuchung"));
            }

            // An empty ShownLists means no fields have been inflated yet, so they must be loaded
            // before anything can be shown or filled.
            if (ShownLists.Count == 0)
            {
                await GetMyTimeFields();
            }
            else
            {
                if(rowId == null)ResetValues();

                else await GetMyTimeFields();
            }
        }

        /// <summary>
        /// Type-ahead elements flagged IsDependentElement; their placeholder and FilterValues
        /// follow the current "projekt" value.
        /// </summary>
        private readonly List<TypeAheadInputElement> fromProjectDependentElements = new List<TypeAheadInputElement>();

        /// <summary>
        /// On an OK status the fields are built, and for an existing row the booking values are
        /// requested afterwards so there are elements to receive them. Any other status is turned
        /// into an exception so it reaches the shared error handling below.
        /// </summary>
        private async System.Threading.Tasks.Task GetMyTimeFields()
        {
            try
            {
                ValueTuple<TimeFieldsResponseModel, System.Net.HttpStatusCode> response = await MiddlewareRequest.GetFromMiddleware<TimeFieldsResponseModel>("time/MyTimeFields",
                    new UriParameter
                    {
                        Session = SessionHandling.Instance.LoggedOnUser.UserSession
                    });

                TimeFieldsResponseModel responseModel = response.Item1;
                System.Net.HttpStatusCode responseStatus = response.Item2;

                if (responseStatus == System.Net.HttpStatusCode.OK)
                {
                    FillCategories(responseModel);

                    if (!string.IsNullOrEmpty(RowID))
                    {
                        // GetTimeBookingPair is async void and is not awaited, so this method
                        // returns before the booking values arrive.
                        GetTimeBookingPair();
                    }
                }
                else
                {
                    // The message text starts with the prefix that the catch block tests
                    // case-insensitively, so a bad status shows the generic connection text.
                    throw new Exception(string.Format("Failed middleware request {0} [{1}]", "time/MyTimeFields", responseStatus));
                }
            }
            catch (Exception e)
            {
                Com.Sage.AllaRix.Reusable.Logging.Logger.Error(e);

                Action callback = null;

                // Only an XHRErrorException whose code differs from xhrErrorJsonOrBackend attaches
                // a callback that logs the user out and returns to the login.
                if (e is Com.Sage.AllaRix.Reusable.Exceptions.XHRErrorException ex && ex.ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
                {
                    callback = () => Com.Sage.AllaRix.Reusable.SessionManagement.SessionHandling.Instance.LogOutAndReturnToLogin(true);
                }

                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                    Message message;

                    // Exceptions with other texts show their own message; FlurlHttpException and
                    // "Failed middleware ..." errors show the localized generic text with id 32.
                    if (!e.Message.StartsWith("Failed Middleware", true, System.Globalization.CultureInfo.InvariantCulture) && !(e is Flurl.Http.FlurlHttpException))
                    {
                        message = new Message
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
                        message = new Message
                        {
                            Title = "Verbindungsfehler",
                            TitleId = 31,
                            Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
                            TextId = 32,
                            ConfirmText = "OK",
                            ConfirmTextId = 24
                        };
                    }

                    // The callback is null unless the logout case above applied.
                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, message, callback);
                });
            }
        }

        /// <summary>
        /// Being async void, its failures cannot reach a caller, so it logs and reports them itself
        /// with the same message rules as GetMyTimeFields.
        /// </summary>
        private async void GetTimeBookingPair()
        {
            try
            {
                ValueTuple<TimeBookingPairResponseModel, System.Net.HttpStatusCode> response = await MiddlewareRequest.GetFromMiddleware<TimeBookingPairResponseModel>("time/TimeBookingPair",
                    new TimeBookingPairUriParameterModel
                    {
                        Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                        RowID = RowID
                    });

                TimeBookingPairResponseModel responseModel = response.Item1;
                System.Net.HttpStatusCode responseStatus = response.Item2;

                if (responseStatus == System.Net.HttpStatusCode.OK)
                {
                    OnTimeBookingPairReceived(responseModel);
                }
                else
                {
                    throw new Exception(string.Format("Failed middleware request {0} [{1}]", "time/TimeBookingPair", responseStatus));
                }
            }
            catch (Exception e)
            {
                Com.Sage.AllaRix.Reusable.Logging.Logger.Error(e);

                Action callback = null;

                if (e is Com.Sage.AllaRix.Reusable.Exceptions.XHRErrorException ex && ex.ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
                {
                    callback = () => Com.Sage.AllaRix.Reusable.SessionManagement.SessionHandling.Instance.LogOutAndReturnToLogin(true);
                }

                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                    Message message;

                    if (!e.Message.StartsWith("Failed Middleware", true, System.Globalization.CultureInfo.InvariantCulture) && !(e is Flurl.Http.FlurlHttpException))
                    {
                        message = new Message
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
                        message = new Message
                        {
                            Title = "Verbindungsfehler",
                            TitleId = 31,
                            Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
                            TextId = 32,
                            ConfirmText = "OK",
                            ConfirmTextId = 24
                        };
                    }

                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, message, callback);
                });
            }
        }

        /// <summary>
        /// Serializes the response to a JObject and walks its properties by their JSON names.
        /// "genid" goes to genID; names found in either dictionary update that element's value, and
        /// other names are ignored.
        /// </summary>
        private void OnTimeBookingPairReceived(TimeBookingPairResponseModel model)
        {
            string date = model.Date;

            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                // Text 314 takes the date as parameter 1, so the parameter is set before the text
                // is read for the title.
                Language.UpdateParameterForTranslation(314, 1, date);
                Title = Language.GetTextById(314, "Zeitbuchung vom " + date);
            });

            var json = Newtonsoft.Json.Linq.JObject.FromObject(model);
            var properties = json.Properties();

            foreach (var prop in properties)
            {
                // Converts each JSON token to a string, so non-string values arrive in their
                // string form.
                string value = prop.Value.Value<string>();

                if (prop.Name == "genid")
                {
                    genID = value;
                }
                else if (nullableProperties.ContainsKey(prop.Name))
                {
                    if (nullableProperties[prop.Name] == null)
                    {
                        nullableProperties[prop.Name] = new TextDisplayElement
                        {
                            Name = prop.Name
                        };
                    }

                    // The lambda captures this iteration's prop and value, so each posted update
                    // writes its own key even though it runs later on the main thread.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => nullableProperties[prop.Name].Value = value);

                    // The dependent elements are updated here directly, from the received project
                    // value, rather than through the projekt element's change handler.
                    if(prop.Name == "projekt")
                    {
                        foreach(TypeAheadInputElement element in fromProjectDependentElements)
                        {
                            // An empty project shows the prompt to choose a project first; any
                            // project clears the placeholder and filters the list by it.
                            element.PlaceholderText = string.IsNullOrEmpty(value) ? Language.GetTextById(344, "Bitte wählen Sie zuerst ein Projekt aus!") : null;
                            element.FilterValues = new Dictionary<string, string>
                            {
                                {"projekt", value}
                            };
                        }
                    }
                }
                else if (defaultValueProperties.ContainsKey(prop.Name))
                {
                    // A key the field list from the server did not contain gets a hidden text
                    // element so its value is still sent back on save.
                    if (defaultValueProperties[prop.Name] == null)
                    {
                        defaultValueProperties[prop.Name] = new TextDisplayElement
                        {
                            Name = prop.Name
                        };
                    }

                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => defaultValueProperties[prop.Name].Value = value);
                }
            }
        }

        /// <summary>
        /// Read-only fields never get the date-bound picker. Otherwise the last colon-separated
        /// part of Reference decides: "a:b:getActiveProjects" gives true, and a null Reference
        /// yields null and so false.
        /// </summary>
        private bool IsPickerForSpecificDate(Models.InputfieldModel model)
        {
            if ("yes" == model.Readonly)
            {
                return false;
            }

            string lastReferenceComponent = model.Reference?.Split(':').Last();

            return "getActiveProducts" == lastReferenceComponent || "getActiveProjects" == lastReferenceComponent;
        }

        /// <summary>
        /// The picker queries "time/Data" with the session, the field's reference string, and the
        /// selected day formatted as two-digit day, month and four-digit year, so the list reflects
        /// that date. Free text is allowed only when ReferenceCheck is "no".
        /// </summary>
        private TypeAheadInputElement CreatePickerForSpecificDate(Models.InputfieldModel model)
        {
            Dictionary<string, string> uriParameters = new Dictionary<string, string>()
            {
                {"session", SessionHandling.Instance?.LoggedOnUser?.UserSession},
                {"nortafenQueryString", model.Reference},
                {"keydate", selectedDay.ToString("dd.MM.yyyy")},
            };

            TypeAheadInputElement element = new TypeAheadInputElement
            {
                PickListURLParameters = uriParameters,
                LabelText = model.Label,
                Name = model.Name,
                CustomValuesAllowed = "no" == model.ReferenceCheck
            };

            if ("yes" == model.Required)
            {
                element.Required = true;
            }

            element.PickListURL = "time/Data";

            return element;
        }

        /// <summary>
        /// For each field, chooses the date-bound picker or the factory element, then stores it
        /// under its name, adds visible ones to the "MyTimeBooking" group and collects
        /// project-dependent pickers. After the loop the project field's change handler is wired to
        /// each dependent picker, and the group is inflated last.
        /// </summary>
        protected void FillCategories(TimeFieldsResponseModel model)
        {
            InputElement projectField = null;

            foreach (var inputField in model.Fields)
            {
                DisplayElement displayElement;

                if(IsPickerForSpecificDate(inputField))
                {
                    displayElement = CreatePickerForSpecificDate(inputField);
                }
                else
                {
                    displayElement = DisplayElementFactory.GetDisplayElement(inputField, true);
                }

                if (displayElement is TimeInputElement tie)
                {
                    // Hours without a leading zero and an escaped literal colon, so eight hours
                    // five minutes shows as 8:05.
                    tie.ToStringFormat = @"h\:mm";
                }

                // A known name replaces the earlier element, and only a new name is added, so Add
                // never sees a duplicate key.
                if (defaultValueProperties.ContainsKey(displayElement.Name))
                {
                    defaultValueProperties[displayElement.Name] = displayElement;
                }
                else if (nullableProperties.ContainsKey(displayElement.Name))
                {
                    nullableProperties[displayElement.Name] = displayElement;
                }
                else
                {
                    nullableProperties.Add(displayElement.Name, displayElement);
                }


                if (displayElement.Name == "datum")
                {
                    // A new booking starts on the selected day; OnTimeBookingPairReceived may
                    // overwrite it later for an existing row.
                    displayElement.Value = selectedDay.ToString("dd.MM.yyyy");
                }

                // Hidden fields stay out of the layout but remain in the dictionaries, so their
                // values are still saved.
                if (inputField.Hidden != "yes")
                {
                    Add(displayElement, "MyTimeBooking");
                }

                if(displayElement is TypeAheadInputElement tiie && tiie.IsDependentElement)
                {
                    fromProjectDependentElements.Add(tiie);
                    tiie.PlaceholderText = Language.GetTextById(344, "Bitte wählen Sie zuerst ein Projekt aus!");
                }

                if(displayElement is InputElement ie && ie.Name == "projekt")
                {
                    projectField = ie;
                }
            }

            if(projectField != null)
            {
                foreach(TypeAheadInputElement element in fromProjectDependentElements)
                {
                    // One handler per dependent picker; each captures its own element and reads
                    // projectField's current value whenever it changes.
                    projectField.OnChangedAction += () =>
                    {
                        element.PlaceholderText = string.IsNullOrEmpty(projectField.Value) ? Language.GetTextById(344, "Bitte wählen Sie zuerst ein Projekt aus!") : null;
                        element.FilterValues = new Dictionary<string, string>
                        {
                            {projectField.Name, projectField.Value}
                        };
                    };
                }
            }

            // Called once after every Add so the whole group is built together.
            InflateElements("MyTimeBooking");
        }
    }
}
