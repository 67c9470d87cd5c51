/*
 * Shows a date picker and three meal rows (breakfast, lunch, dinner), each with a checkbox and an
 * optional country picker, and turns them into a list of named DisplayfieldModel entries. The
 * constructor starts an asynchronous middleware request for the field settings, and RenderFields
 * later uses the answer to set labels, show rows and apply default toggles. UpdateCountries
 * refills the country pick lists from the travel object whenever the date changes. Setting Values
 * stores saved entries that Refresh and OnAppearing copy back into the controls. The Continue
 * button runs CheckValues before handing the page to ActionToContinue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Flurl.Http;
using StaffApp.DataObjects;
using StaffApp.Models;
using StaffApp.Models.Travel;
using StaffApp.UIElements;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace StaffApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RetrenchmentInputPage : SimpleInputPage
    {
        /// <summary>
        /// Set by DisableGestureRecognizers and never reset. Only ToggleLunch and ToggleDinner read
        /// it, so once it is set, FillFieldsWithData and RenderFields can no longer change the
        /// lunch or dinner state either.
        /// </summary>
        private bool gestureRecognizerDisabled = false;

        /// <summary>
        /// The page copies each checkbox's ImageSource into its Image after every change of
        /// Toggled, so the icon follows the state. Text is only a placeholder label until
        /// RenderFields replaces the shown labels with server labels.
        /// </summary>
        protected readonly Checkbox breakfastCheckbox = new Checkbox 
            {
                Text = "Breakfast",
                Toggled = false,
                UncheckedImageSource = "uncheckedShortening2px.png",
                CheckedImageSource = "CheckedShortening.png"
            };

        protected readonly Checkbox lunchCheckbox = new Checkbox
            {
                Text = "Lunch",
                Toggled = false,
                UncheckedImageSource = "uncheckedShortening2px.png",
                CheckedImageSource = "CheckedShortening.png"
            };

        protected readonly Checkbox dinnerCheckbox = new Checkbox
            {
                Text = "Dinner",
                Toggled = false,
                UncheckedImageSource = "uncheckedShortening2px.png",
                CheckedImageSource = "CheckedShortening.png"
            };

        /// <summary>
        /// values is rebuilt on every read of Values. originalValues holds what the setter
        /// received, and a non-null value marks an existing entry, which RenderFields uses to skip
        /// default toggles.
        /// </summary>
        List<DisplayfieldModel> values = null;
        List<DisplayfieldModel> originalValues = null;

        /// <summary>
        /// Pick list for the currently selected date, written by UpdateCountries and Refresh and
        /// shared by all three country pickers.
        /// </summary>
        private List<PickListEntry> countries;
        private readonly Travel travel;

        /// <summary>
        /// Server labels from RenderFields, copied into the LabelText of the yes/no entries built
        /// by Values. They stay empty if the settings request has not answered or failed.
        /// </summary>
        private string breakfastLabelText = "";
        private string lunchLabelText = "";
        private string dinnerLabelText = "";

        /// <summary>
        /// InitializeComponent must run before any named element is touched. LoadNORTAFENSettings
        /// is async void, so it returns at its first await and RenderFields runs later, after the
        /// placeholder labels below are set.
        /// </summary>
        public RetrenchmentInputPage(Travel travelObj)
        {
            On<iOS>().SetUseSafeArea(true);
            InitializeComponent();
            LoadNORTAFENSettings();
            Title = Language.GetTextById(208, "Kürzungen");
            breakfastTitle.Text = breakfastCheckbox.Text;
            breakfastLabel.Text = breakfastCheckbox.Text;
            breakfastImage.Source = (ImageSource)breakfastCheckbox.ImageSource;

            lunchTitle.Text = lunchCheckbox.Text;
            lunchLabel.Text = lunchCheckbox.Text;
            lunchImage.Source = (ImageSource)lunchCheckbox.ImageSource;

            dinnerTitle.Text = dinnerCheckbox.Text;
            dinnerLabel.Text = dinnerCheckbox.Text;
            dinnerImage.Source = (ImageSource)dinnerCheckbox.ImageSource;
            // travel must be assigned before UpdateCountries runs, because UpdateCountries reads
            // it immediately.
            travel = travelObj;
            // Each new date reloads the pick lists and resets the country selections for that day.
            datePicker.DateSelected += (obj, args) => UpdateCountries();
            UpdateCountries();
        }

        public DateTime MinimumDate
        {
            get => datePicker.MinimumDate;
            set => datePicker.MinimumDate = value;
        }

        public DateTime MaximumDate
        {
            get => datePicker.MaximumDate;
            set => datePicker.MaximumDate = value;
        }

        public DateTime Date
        {
            get => datePicker.Date;
            set => datePicker.Date = value;
        }

        /// <summary>
        /// The given string is only displayed. Values still serializes datePicker.Date, so the
        /// hidden picker's date is what gets returned.
        /// </summary>
        protected void DisableDatePickerAndSetDate(string date)
        {
            datePicker.IsVisible = false;
            datePicker.IsEnabled = false;
            dateLabel.IsVisible = false;
            innerDateLayout.Children.Add(new TextDisplayElement
            {
                LabelText = Language.GetTextById(84,"Datum:"),
                Value = date
            });
        }

        /// <summary>
        /// These setters have no effect until RenderFields has made the matching picker visible.
        /// That happens in a queued main-thread action after the settings response, so earlier
        /// calls are dropped.
        /// </summary>
        protected void SetBreakfastCountryIfVisible(string countryCode)
        {
            if (breakfastCountry.IsVisible)
            {
                breakfastCountry.Value = countryCode;
            }
        }

        protected void SetLunchCountryIfVisible(string countryCode)
        {
            if (lunchCountry.IsVisible)
            {
                lunchCountry.Value = countryCode;
            }
        }

        protected void SetDinnerCountryIfVisible(string countryCode)
        {
            if (dinnerCountry.IsVisible)
            {
                dinnerCountry.Value = countryCode;
            }
        }

        protected void DisableGestureRecognizers()
        {
            gestureRecognizerDisabled = true;

        }

        public override List<DisplayfieldModel> Values
        {
            // The entries are built in a fixed order: the date, a ticks entry, then for each meal
            // a yes/no entry, followed by its country entry only if that country picker is
            // visible. For example, with only lunch checked and no country pickers shown, the list
            // holds datum, ticks, kuerzfs=no, kuerzmi=yes and kuerzab=no, which is five entries.
            get
            {
                values = new List<DisplayfieldModel>
                {
                    new DisplayfieldModel
                    {
                        // The pattern dd.MM.yyyy matches the one Refresh parses with
                        // TryParseExact. Changing either pattern alone stops saved dates from
                        // being restored.
                        Name = "datum",
                        Value = datePicker.Date.ToString("dd.MM.yyyy")
                    }
                };

                if (datePicker?.Date != null)
                {
                    // This entry carries only the ticks and no Name, so code that switches on
                    // Name, such as FillFieldsWithData, passes over it.
                    values.Add(new DisplayfieldModel
                    {
                        TimeStamp = datePicker.Date.Ticks
                    });
                }

                if (breakfastCheckbox.Toggled)
                {
                    values.Add(new DisplayfieldModel
                    {
                        Name = "kuerzfs",
                        LabelText = breakfastLabelText,
                        Value = "yes"
                    });
                }
                else
                {
                    values.Add(new DisplayfieldModel
                    {
                        Name = "kuerzfs",
                        LabelText = breakfastLabelText,
                        Value = "no"
                    });
                }

                // The country entry depends only on the picker's visibility, not on the checkbox.
                // A visible picker therefore adds its value, which may be null, even when the meal
                // is unchecked.
                if (breakfastCountry.IsVisible)
                {
                    values.Add(new DisplayfieldModel
                    {
                        Name = "landfs",
                        Value = breakfastCountry.Value
                    });
                }

                if (lunchCheckbox.Toggled)
                {
                    values.Add(new DisplayfieldModel
                    {
                        Name = "kuerzmi",
                        LabelText = lunchLabelText,
                        Value = "yes"
                    });
                }
                else
                {
                    values.Add(new DisplayfieldModel
                    {
                        Name = "kuerzmi",
                        LabelText = lunchLabelText,
                        Value = "no"
                    });
                }

                if (lunchCountry.IsVisible)
                {
                    values.Add(new DisplayfieldModel
                    {
                        Name = "landmi",
                        Value = lunchCountry.Value
                    });
                }

                if (dinnerCheckbox.Toggled)
                {
                    values.Add(new DisplayfieldModel
                    {
                        Name = "kuerzab",
                        LabelText = dinnerLabelText,
                        Value = "yes"
                    });
                }
                else
                {
                    values.Add(new DisplayfieldModel
                    {
                        Name = "kuerzab",
                        LabelText = dinnerLabelText,
                        Value = "no"
                    });
                }

                if (dinnerCountry.IsVisible)
                {
                    values.Add(new DisplayfieldModel
                    {
                        Name = "landab",
                        Value = dinnerCountry.Value
                    });
                }

                return values;
            }
            // Both fields get the same list. Refresh then restores the controls from it, and
            // RenderFields treats the entry as existing from now on.
            set
            {
                values = value;
                originalValues = value;
                Refresh();
            }
        }

        /// <summary>
        /// Nothing changes unless originalValues is set and its datum entry parses with the exact
        /// pattern. A missing or malformed date therefore leaves every control as it is. Because
        /// OnAppearing also calls this method, each appearance restores the saved values over any
        /// edits made since.
        /// </summary>
        public void Refresh()
        {
            try
            {
                if (originalValues != null)
                {
                    DisplayfieldModel DateModel = Refund.FindModel(originalValues, "datum");
                    DateTime date;
                    if (DateTime.TryParseExact(DateModel?.Value, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    {
                        // Assigning a different date raises DateSelected, and its UpdateCountries
                        // call queues its own pick-list and selection updates.
                        datePicker.Date = date;                    
                        countries = travel.GetVisitedCountriesForDay(datePicker.Date); 

                        // The pick lists are assigned inside the same queued action and before
                        // FillFieldsWithData, so the saved country values are set against the
                        // lists for this date.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            try
                            {
                                breakfastCountry.PickList = countries;
                                lunchCountry.PickList = countries;
                                dinnerCountry.PickList = countries;

                                FillFieldsWithData(originalValues);
                            }
                            catch (Exception e)
                            {
                                Logger.Error(e);
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        
        public bool ContinueIsVisible  
        {
            get => ContinueButton.IsVisible;
            set => ContinueButton.IsVisible = value;
        }

        public bool ContinueIsEnabled
        {
            get => ContinueButton.IsEnabled;
            set => ContinueButton.IsEnabled = value;
        }
        /// <summary>
        /// A toggle method flips the state rather than setting it, so each meal is toggled only
        /// when the saved state differs from the current one. Any value other than "yes" means
        /// unchecked. For example, a saved kuerzmi of "yes" with lunch off calls ToggleLunch once,
        /// while lunch already on is left alone. Country values are assigned whether or not their
        /// pickers are visible, and unknown names are ignored.
        /// </summary>
        private void FillFieldsWithData(List<DisplayfieldModel> data)
        {
            foreach (DisplayfieldModel item in data)
            {
                switch (item.Name)
                {
                    case "kuerzfs":
                        if ((item.Value == "yes") != breakfastCheckbox.Toggled)
                        {
                            ToggleBreakfast(null, null);
                        }
                        break;
                    case "kuerzmi":
                        if ((item.Value == "yes") != lunchCheckbox.Toggled)
                        {
                            ToggleLunch(null, null);
                        }
                        break;
                    case "kuerzab":
                        if ((item.Value == "yes") != dinnerCheckbox.Toggled)
                        {
                            ToggleDinner(null, null);
                        }
                        break;
                    case "landfs":
                        breakfastCountry.Value = item.Value;
                        break;
                    case "landmi":
                        lunchCountry.Value = item.Value;
                        break;
                    case "landab":
                        dinnerCountry.Value = item.Value;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The lookup runs on the caller's thread, and only the control updates are queued to the
        /// main thread. Exactly one visited country preselects it for all three meals. Zero or
        /// several countries clear all three selections, so the user must choose one when a picker
        /// is shown.
        /// </summary>
        protected virtual void UpdateCountries()
        {
            countries = travel.GetVisitedCountriesForDay(datePicker.Date);

            Device.BeginInvokeOnMainThread(() =>
            {
                breakfastCountry.PickList = countries;
                lunchCountry.PickList = countries;
                dinnerCountry.PickList = countries;
            });

            if (countries.Count == 1)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    breakfastCountry.Value = countries[0].Value;
                    lunchCountry.Value = countries[0].Value;
                    dinnerCountry.Value = countries[0].Value;
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    breakfastCountry.Value = null;
                    lunchCountry.Value = null;
                    dinnerCountry.Value = null;
                });
            }
        }

        /// <summary>
        /// An XHRErrorException whose ErrorCode differs from xhrErrorJsonOrBackend adds a callback
        /// that logs out and returns to login. The callback is handed to the message display
        /// together with the message.
        /// </summary>
        private void ErrorAction(Exception ex)
        {
            Logger.Error(ex);

            Action callback = null;

            if (ex is XHRErrorException e && e.ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
            {
                callback = () => SessionHandling.Instance.LogOutAndReturnToLogin(true);
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                // A message starting with "Failed Middleware" (ignoring case) or a
                // FlurlHttpException gets the fixed localized connection text. Any other exception
                // shows its own message without a text id. The exception thrown for a non-OK
                // status in LoadNORTAFENSettings begins "Failed middleware request", so it matches
                // and gets the fixed text.
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, 
                    ex.Message.StartsWith("Failed Middleware", StringComparison.InvariantCultureIgnoreCase) || ex is FlurlHttpException ?
                        new Message { Title = "Verbindungsfehler", TitleId = 31, Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen", TextId = 32, ConfirmText = "OK", ConfirmTextId = 24 } :
                        new Message { Title = "Verbindungsfehler", TitleId = 31, Text = ex.Message, ConfirmText = "OK", ConfirmTextId = 24 }, callback);
            });
        }

        /// <summary>
        /// Exceptions are caught here because an async void method cannot pass them to the
        /// constructor that starts it.
        /// </summary>
        private async void LoadNORTAFENSettings()
        {
            try
            {
                (FieldsOfRetrenchmentResponseModel responseModel, HttpStatusCode responseStatus) = await MiddlewareRequest.GetFromMiddleware<FieldsOfRetrenchmentResponseModel>(
                    "travel/FieldsOfRetrenchment",
                    new Com.Sage.AllaRix.Reusable.HttpServiceClient.Models.UriParameter()
                    {
                        Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                        Type = ""
                    },
                    true);

                // A non-OK status is turned into an exception so that it reaches the same
                // ErrorAction path as transport errors, and RenderFields then never runs.
                if (responseStatus == HttpStatusCode.OK)
                {
                    RenderFields(responseModel);
                }
                else
                {
                    throw new Exception($"Failed middleware request {"travel/FieldsOfRetrenchment"} [{responseStatus}]");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                ErrorAction(ex);
            }
        }

        /// <summary>
        /// This may run after an await, off the main thread, so every control change is queued with
        /// BeginInvokeOnMainThread. The plain label-text fields are written directly. Each lambda
        /// captures its own foreach variable, so queued actions read the field from their own
        /// iteration.
        /// </summary>
        private void RenderFields(FieldsOfRetrenchmentResponseModel model)
        {
            // This flag is set when any country picker is shown. It decides the row height
            // adjustment after the loop.
            bool isCountryVisible = false;

            foreach (var field in model.EntryFields)
            {
                switch (field.Name)
                {
                    case "kuerzfs":
                        // The server label replaces both the row label and the title that was set
                        // from the checkbox text in the constructor.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            breakfastLabel.Text = field.Label;
                            breakfastTitle.Text = field.Label;
                        });

                        breakfastLabelText = field.Label;
                        // The meal row only becomes visible when the server marks the field
                        // neither hidden nor read-only. A field default of "yes" then toggles a new
                        // entry's meal on once; saved values keep their meals.
                        if (field.Hidden != "yes" && field.Readonly != "yes")
                        {
                            Device.BeginInvokeOnMainThread(() => breakfastLayout.IsVisible = true);
                            if (field.Initial == "yes")
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    if (originalValues == null && !breakfastCheckbox.Toggled)
                                    {
                                        ToggleBreakfast(null, null);
                                    }
                                });
                            }
                        }
                        break;
                    case "kuerzmi":
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            lunchLabel.Text = field.Label;
                            lunchTitle.Text = field.Label;
                        });
                        lunchLabelText = field.Label;
                        if (field.Hidden != "yes" && field.Readonly != "yes")
                        {
                            Device.BeginInvokeOnMainThread(() => lunchLayout.IsVisible = true);
                            if (field.Initial == "yes")
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    if (originalValues == null && !lunchCheckbox.Toggled)
                                    {
                                        ToggleLunch(null, null);
                                    }
                                });
                            }
                        }
                        break;
                    case "kuerzab":
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            dinnerLabel.Text = field.Label;
                            dinnerTitle.Text = field.Label;
                        });
                        dinnerLabelText = field.Label;
                        if (field.Hidden != "yes" && field.Readonly != "yes")
                        {
                            Device.BeginInvokeOnMainThread(() => dinnerLayout.IsVisible = true);
                            if (field.Initial == "yes")
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    if (originalValues == null && !dinnerCheckbox.Toggled)
                                    {
                                        ToggleDinner(null, null);
                                    }
                                });
                            }
                        }
                        break;
                    case "datum":
                        // Only the label is taken for the date. Visibility flags for datum are not
                        // read here.
                        Device.BeginInvokeOnMainThread(() => dateLabel.Text = field.Label);
                        break;
                    // Country pickers need Hidden and Readonly to be exactly "no", which is
                    // stricter than the meal rows' "not yes" rule. A field with a missing or other
                    // flag value therefore shows its meal row but not its country picker.
                    case "landfs":
                        if ("no" == field.Hidden && "no" == field.Readonly)
                        {
                            isCountryVisible = true;
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                breakfastCountry.LabelText = field.Label;
                                breakfastCountryLabel.Text = field.Label;
                                breakfastTitle.IsVisible = true;
                                breakfastCountry.IsVisible = true;
                                breakfastSubLayout.IsVisible = true;
                                breakfastLabel.IsVisible = false;
                                // Each shown country picker sets the same date-layout margin, so
                                // showing one picker or several gives the same result.
                                dateLayout.Margin = new Thickness(10, 0, 0, 50);
                            });
                        }
                        break;
                    case "landmi":
                        if ("no" == field.Hidden && "no" == field.Readonly)
                        {
                            isCountryVisible = true;
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                lunchCountry.LabelText = field.Label;
                                lunchCountryLabel.Text = field.Label;
                                lunchTitle.IsVisible = true;
                                lunchCountry.IsVisible = true;
                                lunchSubLayout.IsVisible = true;
                                lunchLabel.IsVisible = false;
                                dateLayout.Margin = new Thickness(10, 0, 0, 50);
                            });
                        }
                        break;
                    case "landab":
                        if ("no" == field.Hidden && "no" == field.Readonly)
                        {
                            isCountryVisible = true;
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                dinnerCountry.LabelText = field.Label;
                                dinnerCountryLabel.Text = field.Label;
                                dinnerTitle.IsVisible = true;
                                dinnerCountry.IsVisible = true;
                                dinnerSubLayout.IsVisible = true;
                                dinnerLabel.IsVisible = false;
                                dateLayout.Margin = new Thickness(10, 0, 0, 50);
                            });
                        }
                        break;
                }
            }

            // With no country picker shown, the three image rows get a fixed height of 60.
            if (!isCountryVisible)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    breakfastLayoutForImage.HeightRequest = 60;
                    lunchLayoutForImage.HeightRequest = 60;
                    dinnerLayoutForImage.HeightRequest = 60;
                });
            }
        }

        /// <summary>
        /// This serves both as a tap handler and as a direct call with null arguments from
        /// FillFieldsWithData and RenderFields. The image must be reassigned after the flip, or the
        /// icon keeps the old state.
        /// </summary>
        protected void ToggleBreakfast(object sender, EventArgs args)
        {
            breakfastCheckbox.Toggled = !breakfastCheckbox.Toggled;
            breakfastImage.Source = (ImageSource)breakfastCheckbox.ImageSource;
        }

        /// <summary>
        /// While gestureRecognizerDisabled is set, both taps and programmatic calls leave lunch
        /// unchanged.
        /// </summary>
        protected void ToggleLunch(object sender, EventArgs args)
        {
            if (!gestureRecognizerDisabled)
            {
                lunchCheckbox.Toggled = !lunchCheckbox.Toggled;
                lunchImage.Source = (ImageSource)lunchCheckbox.ImageSource;
            }
        }

        protected void ToggleDinner(object sender, EventArgs args)
        {
            if (!gestureRecognizerDisabled)
            {
                dinnerCheckbox.Toggled = !dinnerCheckbox.Toggled;
                dinnerImage.Source = (ImageSource)dinnerCheckbox.ImageSource;
            }
        }

        /// <summary>
        /// ActionToContinue runs only when CheckValues passes. Its null check means nothing happens
        /// when no handler was given.
        /// </summary>
        void OnContinueClicked(object sender, EventArgs args)
        {
            if (CheckValues())
            {
                ShouldRefresh = false;
                ActionToContinue?.Invoke(this);
            }
        }

        /// <summary>
        /// The meals are checked dinner first, then lunch, then breakfast, and each failure
        /// overwrites errorMessage, so the earliest meal's message is the one shown. For example,
        /// with lunch and dinner both checked and both visible countries empty, the lunch text is
        /// shown. When no meal is checked, the "at least one" text replaces everything. A country
        /// is required only while its picker is visible.
        /// </summary>
        private bool CheckValues()
        {
            bool breakfastIsValid = false;
            bool lunchIsValid = false;
            bool dinnerIsValid = false;
            string errorMessage = null;

            if (dinnerCheckbox.Toggled)
            {
                dinnerIsValid = true;
                // Check belongs to the country element, and its false result is taken here as a
                // missing country for a checked meal.
                if (dinnerCountry.IsVisible && !dinnerCountry.Check())
                {
                    errorMessage = Language.GetTextById(261, "Bitte geben Sie das Land für die Kürzung des Abendessens an!");
                }
            }

            if (lunchCheckbox.Toggled)
            {
                lunchIsValid = true;
                if (lunchCountry.IsVisible && !lunchCountry.Check())
                {
                    errorMessage = Language.GetTextById(259, "Bitte geben Sie das Land für die Kürzung des Mittagessens an!");
                }
            }

            if (breakfastCheckbox.Toggled)
            {
                breakfastIsValid = true;
                if (breakfastCountry.IsVisible && !breakfastCountry.Check())
                {
                    errorMessage = Language.GetTextById(257, "Bitte geben Sie das Land für die Kürzung des Frühstücks an!");
                }
            }

            // The three flags only record whether each meal is checked, so this condition means
            // that no meal was selected.
            if (!breakfastIsValid && !lunchIsValid && !dinnerIsValid)
            {
                errorMessage = Language.GetTextById(263, "Bitte wählen Sie zumindest eine Kürzung aus!");
            }

            if (errorMessage != null)
            {
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this,
                    new Message { Title = "Fehler", TitleId = 25, Text = errorMessage, TextId = -1, ConfirmText = "OK", ConfirmTextId = 24 }); 
                return false;
            }

            return true;
        }

        /// <summary>
        /// Every appearance sets ShouldRefresh and reloads the saved values through Refresh.
        /// Refresh leaves the controls as they are when no values were set.
        /// </summary>
        protected override void OnAppearing()
        {
            ShouldRefresh = true;
            Refresh();
        }
    }
}
