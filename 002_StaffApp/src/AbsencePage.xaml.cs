/*
 * Drives a form for requesting an absence: the user picks a date range, an absence type, optional
 * times, an optional substitute and a remark, and the data goes to a middleware in two steps. When
 * the page is built, it loads the absence types and the substitutes, each from a per-user cache
 * when one is present and otherwise from the middleware. Choosing a type with times adds the time
 * pickers, and choosing one without times removes them. Date changes and type changes decide
 * whether the time row shows, which happens only for a single day. Continue validates the form,
 * posts it to a check endpoint, and posts the same data to the create endpoint only when the check
 * returns no messages or the user confirms a warning. The activity indicator comes on at Continue
 * and goes off when validation fails, the check reports an error or warning, or the request ends.
 */
using Com.Sage.AllaRix.Reusable.Caching;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Converter;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.Display;
using StaffApp.DataObjects;
using StaffApp.Models.Absence;
using StaffApp.Models.Substitution;
using StaffApp.UIElements;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Com.Sage.AllaRix.Reusable.Logging;
using Telerik.XamarinForms.Input;
using StaffApp.TimeBooking.Model;

namespace StaffApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AbsencePage : ContentPage
    {
        /// <summary>
        /// Filled by LoadAbsenceTypes, from the cache or the middleware. The type picker is bound
        /// to this list, and SelectedIndexChanged indexes into it by the picker's index, so both
        /// must keep the same order.
        /// </summary>
        public List<AbsenceType> AbsenceTypes { get; set; }
        /// <summary>
        /// Substitutes offered by the suggestion box and built by GetSubstitutions. On a fresh load
        /// the first entry is a placeholder meaning no substitute, unless it is removed because a
        /// substitute is mandatory.
        /// </summary>
        public List<Employee> Substitutions { get; set; }

        /// <summary>
        /// The time pickers are created the first time a type with times is chosen and reused after
        /// that. DoRequest skips all time checks while they are null.
        /// </summary>
        private Com.Sage.AllaRix.Reusable.XamarinExtentions.MDTimePicker fromTimePicker;
        private Com.Sage.AllaRix.Reusable.XamarinExtentions.MDTimePicker toTimePicker;
        /// <summary>
        /// "Pflichtfeld" hints placed under each time picker, visible only while the chosen type
        /// requires times.
        /// </summary>
        private Com.Sage.AllaRix.Reusable.XamarinExtentions.AutoTranslationLabel fromRequiredTimeLabel;
        private Com.Sage.AllaRix.Reusable.XamarinExtentions.AutoTranslationLabel toRequiredTimeLabel;
        /// <summary>
        /// Hint that the whole day is booked, shown while both time pickers read zero hours and
        /// zero minutes.
        /// </summary>
        private Com.Sage.AllaRix.Reusable.XamarinExtentions.AutoTranslationLabel timeInfoLabel;
        /// <summary>
        /// Exists only when a substitute is mandatory. DoRequest compares its Value with "yes" and
        /// "no".
        /// </summary>
        private SingleCheckboxElement noSubstitutionCheckBox;
        /// <summary>
        /// The date pickers are built in code and start at today. Once a from-date is selected, the
        /// to-date cannot go below it.
        /// </summary>
        private readonly Com.Sage.AllaRix.Reusable.XamarinExtentions.MDDatePicker fromDatePicker = new Com.Sage.AllaRix.Reusable.XamarinExtentions.MDDatePicker { Date = DateTime.Today };
        private readonly Com.Sage.AllaRix.Reusable.XamarinExtentions.MDDatePicker toDatePicker = new Com.Sage.AllaRix.Reusable.XamarinExtentions.MDDatePicker { Date = DateTime.Today };
        /// <summary>
        /// Substitute picked in the suggestion box. Every text change resets it to null, so only
        /// SuggestionChosen or a single-match QuerySubmitted leaves it set.
        /// </summary>
        private Employee chosenSubstitution;

        /// <summary>
        /// The date pickers go above the absence type; changing a date or the type updates the
        /// time inputs. The absence types and the substitutes are loaded at once.
        /// </summary>
        public AbsencePage()
        {
            // Must run first, because it creates the named XAML elements used by the rest of the
            // constructor.
            InitializeComponent();
            Title = Language.GetTextById(51, "Abwesenheitsantrag");
            fromDatePicker.Label.Text = "Beginn";
            fromDatePicker.Label.TextId = 77;
            toDatePicker.Label.Text = "Ende";
            toDatePicker.Label.TextId = 78;
            UpperDataContainer.Children.Add(fromDatePicker);
            UpperDataContainer.Children.Add(toDatePicker);
            // The from-date carries two handlers. The first raises the to-date's minimum, and the
            // second recomputes whether the time row is shown.
            fromDatePicker.InternalDatePicker.DateSelected += OnFromDateChangedSetToDateMinDate;
            fromDatePicker.InternalDatePicker.DateSelected += UpdateTimeVisibility;
            toDatePicker.InternalDatePicker.DateSelected += UpdateTimeVisibility;
            AbsenceTypePicker.SelectedIndexChanged += SelectedIndexChanged;
            Remark.TextChanged += OnTextChanged;
            // Both loaders are async void and are not awaited, so the constructor returns before
            // any data arrives. The picker and the substitute list fill in later.
            SessionStart();
            GetSubstitutions();
        }

        /// <summary>
        /// Reacts to a change of absence type. A type whose HasTime is null or false gets no time
        /// inputs. Otherwise TimeIsRequired decides: true gives a single-day absence with mandatory
        /// times and a hidden to-date, while false keeps the to-date and makes the times optional.
        /// </summary>
        void SelectedIndexChanged(object sender, EventArgs e)
        {
            var absenceType = AbsenceTypes.ElementAt(AbsenceTypePicker.SelectedIndex);
            if (absenceType.HasTime.HasValue && absenceType.HasTime.Value)
            {
                AddTimeInput(absenceType.TimeIsRequired.Value);
            } else
            {
                RemoveTimeInput();
            }
        }

        void RemoveTimeInput()
        {
            // The to-date comes back, as for a type without times. The pickers are removed only
            // when both exist and are both attached; they are no longer required and hold no time,
            // and the labels and hint are removed together with them.
            toDatePicker.IsVisible = true;
            if (fromTimePicker != null && toTimePicker != null && fromTimeStackLayout.Children.Contains(fromTimePicker) && toTimeStackLayout.Children.Contains(toTimePicker))
            {
                fromTimePicker.Required = false;
                toTimePicker.Required = false;
                fromTimePicker.Time = TimeSpan.Zero;
                toTimePicker.Time = TimeSpan.Zero;
                Device.BeginInvokeOnMainThread(() =>
                {
                    fromTimeStackLayout.Children.Remove(fromTimePicker);
                    toTimeStackLayout.Children.Remove(toTimePicker);
                });
                if(fromRequiredTimeLabel != null && toRequiredTimeLabel != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        fromTimeStackLayout.Children.Remove(fromRequiredTimeLabel);
                        toTimeStackLayout.Children.Remove(toRequiredTimeLabel);
                    });
                }
                if(timeInfoLabel != null)
                {
                    Device.BeginInvokeOnMainThread(() => InfoTextStackLayout.Children.Remove(timeInfoLabel));
                }
            }
        }

        /// <summary>
        /// Shows the time pickers for the chosen type and applies whether they are required. It can
        /// be called repeatedly as the type changes, so each step checks the current state before
        /// creating or attaching anything.
        /// </summary>
        void AddTimeInput(bool isRequired)
        {
            toDatePicker.IsVisible = !isRequired;
            // The time row shows only for a one-day request: either the to-date is hidden, or both
            // dates fall on the same day. Example: from today to today gives true, while from
            // today to tomorrow with the to-date visible gives false.
            TimeSpanStackLayout.IsVisible = !toDatePicker.IsVisible || toDatePicker.Date.Date == fromDatePicker.Date.Date;
            if (fromTimePicker == null && toTimePicker == null)
            {
                // Each picker calls SetInfoTextVisibility when its time changes, so the whole-day
                // hint follows what the user enters.
                fromTimePicker = new Com.Sage.AllaRix.Reusable.XamarinExtentions.MDTimePicker
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 150,
                    Required = isRequired,
                    OnTimeChangedAction = SetInfoTextVisibility,
                    Margin=0
                };

                fromTimePicker.Label.Text = "Zeit von";
                fromTimePicker.Label.TextId = 12;
                toTimePicker = new Com.Sage.AllaRix.Reusable.XamarinExtentions.MDTimePicker
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 150,
                    Required = isRequired,
                    OnTimeChangedAction = SetInfoTextVisibility,
                };
                toTimePicker.Label.Text = "Zeit bis";
                toTimePicker.Label.TextId = 14;
            }

            // Puts the pickers back after RemoveTimeInput has detached them. The Contains checks
            // keep a picker from being added to its layout twice.
            if (!fromTimeStackLayout.Children.Contains(fromTimePicker) || !toTimeStackLayout.Children.Contains(toTimePicker))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    fromTimeStackLayout.Children.Add(fromTimePicker);
                    toTimeStackLayout.Children.Add(toTimePicker);
                });
            }

            // The labels are created and attached only while a label field is still null. Once
            // both exist this block is skipped, and only their visibility changes below.
            if (fromRequiredTimeLabel == null || toRequiredTimeLabel == null)
            {
                fromRequiredTimeLabel = new Com.Sage.AllaRix.Reusable.XamarinExtentions.AutoTranslationLabel
                {
                    Text = "Pflichtfeld",
                    TextId = 11,
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
                };
                toRequiredTimeLabel = new Com.Sage.AllaRix.Reusable.XamarinExtentions.AutoTranslationLabel
                {
                    Text = "Pflichtfeld",
                    TextId = 11,
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
                };
                // Margin depends on the platform: on Android the negative top margin pulls each
                // hint up toward its picker, and other platforms besides iOS keep the default
                // margin.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        fromRequiredTimeLabel.Margin = 0;
                        toRequiredTimeLabel.Margin = 0;
                        break;
                    case Device.Android:
                        fromRequiredTimeLabel.Margin = new Thickness(5, -10, 0, 0);
                        toRequiredTimeLabel.Margin = new Thickness(5, -10, 0, 0);
                        break;
                    default:
                        break;
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    fromTimeStackLayout.Children.Add(fromRequiredTimeLabel);
                    toTimeStackLayout.Children.Add(toRequiredTimeLabel);
                });
            }
            // The Required flags and hint visibility are reapplied on every call. Switching
            // between a type with required times and one with optional times therefore updates
            // pickers that already exist.
            Device.BeginInvokeOnMainThread(() =>
            {
                fromRequiredTimeLabel.IsVisible = isRequired;
                fromTimePicker.Required = isRequired;
                toRequiredTimeLabel.IsVisible = isRequired;
                toTimePicker.Required = isRequired;
            });
            // Checks the current times at once, so the whole-day hint appears for pickers that
            // still read zero.
            SetInfoTextVisibility();
        }

        /// <summary>
        /// Shows or removes the whole-day hint. The hint appears only while both pickers read zero
        /// hours and minutes. Example: 00:00 and 00:00 adds the label, and setting the from-time to
        /// 08:30 removes it. A new label is created whenever the old one is not attached. Before
        /// the pickers exist, nothing happens.
        /// </summary>
        void SetInfoTextVisibility()
        {
            if (fromTimePicker != null && toTimePicker != null)
            {
                if (AtLeastOneMinute(fromTimePicker.Time) || AtLeastOneMinute(toTimePicker.Time))
                {
                    InfoTextStackLayout.Children.Remove(timeInfoLabel);
                }
                else
                {
                    if (timeInfoLabel == null || !InfoTextStackLayout.Children.Contains(timeInfoLabel))
                    {
                        timeInfoLabel = new Com.Sage.AllaRix.Reusable.XamarinExtentions.AutoTranslationLabel
                        {
                            Text = "Es wird der ganze Tag gebucht",
                            TextId = 375
                        };
                        InfoTextStackLayout.Children.Add(timeInfoLabel);
                    }
                }
            }
        }
        /// <summary>
        /// Keeps the to-date picker from offering any day before the chosen from-date.
        /// </summary>
        void OnFromDateChangedSetToDateMinDate(Object sender, DateChangedEventArgs e)
        {
            toDatePicker.MinDate = fromDatePicker.Date;
        }
        /// <summary>
        /// Runs on every date selection. Hides the time row when the to-date is visible and differs
        /// from the from-date, and the whole-day hint follows the row. Example: the 3rd to the 5th
        /// hides the times, and the 3rd to the 3rd shows them.
        /// </summary>
        void UpdateTimeVisibility(Object sender, DateChangedEventArgs e)
        {
            TimeSpanStackLayout.IsVisible = !toDatePicker.IsVisible || toDatePicker.Date.Date == fromDatePicker.Date.Date;
            if (timeInfoLabel != null)
            {
                timeInfoLabel.IsVisible = TimeSpanStackLayout.IsVisible;
            }
        }
        /// <summary>
        /// Only starts loading the absence types into the picker.
        /// </summary>
        private void SessionStart()
        {
            FillAbsenceTypePicker();
        }

        private async Task LoadAbsenceTypes()
        {
            // The cache key is "AbsenceTypes" plus the user's session, so every session keeps its
            // own list.
            var cachedValue = Cache.Get("AbsenceTypes" + SessionHandling.Instance?.LoggedOnUser?.UserSession);
            // A cached list is used only when its first type has HasTime set. An empty list, or
            // one without HasTime, falls through to a middleware request, which also refreshes the
            // cache.
            if (cachedValue is List<AbsenceType> absenceTypes && absenceTypes?.FirstOrDefault()?.HasTime != null)
            {
                AbsenceTypes = absenceTypes;
            }
            else
            {
                try
                {
                    var par = new AbsenceTypesUriParameterModel()
                    {
                        Usergroup = SessionHandling.Instance.LoggedOnUser.UserGroup
                    };
                    // GET on "absence/types" filtered by the user's group. Any status other than
                    // OK becomes an exception, so the catch block handles it the same way as a
                    // transport failure.
                    var (responseModel, responseStatuscode) = await MiddlewareRequest.GetFromMiddleware<AbsenceTypesReponseModel>("absence/types", par);
                    if (responseStatuscode != HttpStatusCode.OK)
                    {
                        throw new Exception($"Failed MiddlewareRequest [{responseStatuscode}/{"absence/types"}]");
                    }
                    // Copied into a new list, which is the one bound to the picker and cached.
                    AbsenceTypes = new List<AbsenceType>(responseModel.AbsenceTypes);

                    Cache.Insert("AbsenceTypes" + SessionHandling.Instance.LoggedOnUser.UserSession, AbsenceTypes);
                }
                catch (Exception loadingException)
                {
                    // On failure AbsenceTypes keeps its previous value. The user sees a message,
                    // and after confirming it the page is popped if its parent is a
                    // NavigationPage.
                    Logger.Error(loadingException.Message);
                    Message errorMessage = new Message
                    {
                        Title = "Abwesenheitsarten konnte nicht gefunden werden",
                        TitleId = 27,
                        Text = "Versuchen Sie diese Aktion zu einem späteren Zeitpunkt erneut",
                        TextId = 28,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    };
                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, errorMessage, () =>
                    {
                        if (Parent is NavigationPage navigation)
                        {
                            navigation.PopAsync();
                        }
                    });
                }
            }
        }
        /// <summary>
        /// Awaits the load, then binds the result to the picker on the main thread. If loading
        /// failed, the picker gets whatever AbsenceTypes held, which is null on a fresh page.
        /// </summary>
        private async void FillAbsenceTypePicker()
        {
            await LoadAbsenceTypes();

            Device.BeginInvokeOnMainThread(() =>
            {
                AbsenceTypePicker.ItemsSource = AbsenceTypes;
            });
        }

        /// <summary>
        /// Loads the substitutes. The cache key is "Substitutions" followed by the logged-on user
        /// object turned into a string by concatenation.
        /// </summary>
        async void GetSubstitutions()
        {
            var cachedValue = Cache.Get("Substitutions" + SessionHandling.Instance?.LoggedOnUser);
            if (cachedValue is List<Employee> substitutions)
            {
                Substitutions = (substitutions);
                // When a substitute is mandatory, the placeholder entry is dropped, and choosing
                // no substitute instead needs the explicit checkbox added next.
                if(SessionHandling.Instance?.LoggedOnUser != null && SessionHandling.Instance.LoggedOnUser.SubstitutionMandatory)
                {
                    Substitutions.RemoveAll(y => y.IsPlaceholder && Language.GetTextById(58, "Keine Vertretung") == y.Name);
                    AddNoSubstitutionCheckBox();
                }
            }
            else
            {
                // A fresh list starts with the placeholder, so the sort keeps it first and it is
                // still there if the request fails.
                Substitutions = new List<Employee>() { new Employee() {Name=Language.GetTextById(58, "Keine Vertretung"), IsPlaceholder=true}  };
                try
                {
                    (SubstitutionListResponseModel responseModel, HttpStatusCode responseStatuscode) = await MiddlewareRequest.GetFromMiddleware<SubstitutionListResponseModel>("absence/substitutions", new UriParameter()
                    {
                        Session = SessionHandling.Instance?.LoggedOnUser?.UserSession
                    });

                    // The response is used only with status OK and a non-null list. Anything else
                    // falls to the logging branch.
                    if (responseStatuscode == HttpStatusCode.OK
                        && responseModel?.Substitutions != null) 
                    {
                        Substitutions.AddRange(responseModel?.Substitutions?.ToList());

                        // Placeholders go first, and all other entries are ordered by ToString,
                        // the same text the suggestion box shows once an entry is chosen.
                        Substitutions.Sort(delegate (Employee x, Employee y)
                        {
                            if (x.IsPlaceholder)
                            {
                                return -1;
                            }
                            else if (y.IsPlaceholder)
                            {
                                return 1;                           
                            }
                            return String.Compare(x.ToString(), y.ToString());
                        });

                        // The list is cached at this point, after sorting and before the mandatory
                        // case below removes the placeholder.
                        Cache.Insert("Substitutions" + SessionHandling.Instance?.LoggedOnUser, Substitutions);
                        if (SessionHandling.Instance.LoggedOnUser.SubstitutionMandatory)
                        {
                            // The placeholder added above is looked up by its translated name. If
                            // it is present, it is removed and the checkbox replaces it.
                            if (Substitutions.FirstOrDefault(x => x.IsPlaceholder && Language.GetTextById(58, "Keine Vertretung") == x.Name) != null)
                            {
                                Substitutions.RemoveAll(y => y.IsPlaceholder && Language.GetTextById(58, "Keine Vertretung") == y.Name);
                                AddNoSubstitutionCheckBox();
                            }
                        }
                    }
                    else
                    {
                        // A failed or empty response is only logged. The page keeps the
                        // placeholder-only list, so the user can still submit without a
                        // substitute.
                        Logger.Error($"Error loading {"absence/substitutions"} Substitutions from Middleware ({responseStatuscode}/{responseModel.ErrorMessage})");
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are only logged as well, leaving Substitutions as the
                    // placeholder-only list.
                    Logger.Error(e.Message);
                }
            }
        }
        
        /// <summary>
        /// Adds the checkbox for an explicit "no substitute". Value "yes" disables and empties
        /// DeputyBox, and any other value enables it again. DoRequest treats "yes" as no substitute
        /// and "no" with nobody chosen as a missing field.
        /// </summary>
        private void AddNoSubstitutionCheckBox()
        {
            noSubstitutionCheckBox = new SingleCheckboxElement(){LabelText=(Language.GetTextById(58, "Keine Vertretung"))};
            Device.BeginInvokeOnMainThread(() => { noSubstitutionCheckboxLayout.Children.Add(noSubstitutionCheckBox); });

            noSubstitutionCheckBox.OnChangedAction += () => {
                if ("yes" == noSubstitutionCheckBox.Value) {
                    Device.BeginInvokeOnMainThread(() => { 
                        DeputyBox.IsEnabled = false; 
                        DeputyBox.Text = ""; 
                    });
                } else {
                    Device.BeginInvokeOnMainThread(() => { DeputyBox.IsEnabled = true; });
                }
            };
        }

        /// <summary>
        /// The indicator is switched on before DoRequest. DoRequest is async void, so this handler
        /// returns at once, and DoRequest switches the indicator off where it stops.
        /// </summary>
        public void OnContinueClicked(Object sender, EventArgs args)
        {
            SetActivityIndicatorRunning(true);
            DoRequest();
        }

        /// <summary>
        /// Validates the form, then runs the two-step submission. Errors build up in errorText,
        /// separated by newlines, so one dialog lists every failed check. Example: no type chosen
        /// and a mandatory substitute missing gives a two-line message.
        /// </summary>
        async void DoRequest()
        {
            var selectedType = (AbsenceType)AbsenceTypePicker.SelectedItem;

            String errorText = null;
            if (selectedType == null)
            {
                errorText = Language.GetTextById(30, "Wählen Sie eine Abwesenheitsart aus");
            }
            // A substitute counts as missing only when one is mandatory, nobody is chosen, and the
            // checkbox exists with value "no".
            if (SessionHandling.Instance?.LoggedOnUser != null && SessionHandling.Instance.LoggedOnUser.SubstitutionMandatory && chosenSubstitution == null && noSubstitutionCheckBox != null && "no" == noSubstitutionCheckBox.Value)
            {
                errorText = (errorText == null ? "" : errorText + "\n");
                errorText += Language.GetTextById(59, "Wählen Sie bitte eine passende Vertretung aus");
            }
            if (fromTimePicker != null && toTimePicker != null)
            {
                // A required time must be at least one minute. When the required-time check
                // passes, the from-time must not be later than the to-time. Example: 14:00 to
                // 09:00 fails with text 374, while 00:00 to 00:00 on optional pickers passes and
                // books the whole day.
                if ((fromTimePicker.Required && !AtLeastOneMinute(fromTimePicker.Time)) || (toTimePicker.Required && !AtLeastOneMinute(toTimePicker.Time)))
                {
                    errorText = (errorText == null ? "" : errorText + "\n");
                    errorText += Language.GetTextById(373, "Bitte geben Sie ein Zeitfenster für ihre Abwesenheit ein.");
                } else {
                    if (fromTimePicker.Time > toTimePicker.Time) {
                        errorText = (errorText == null ? "" : errorText + "\n");
                        errorText += Language.GetTextById(374, "Bitte geben Sie ein valides Zeitfenster für ihre Abwesenheit ein.");
                    }
                }
            }
            if (errorText == null)
            {
                // Dates are sent as strings produced by DateTimeConverter.
                var fromdate = DateTimeConverter.ConvertDateToProgressDateString(fromDatePicker.Date);

                string fromtime = null;
                // A time is sent only while the time row is visible and the time is nonzero. A
                // null time matches the whole-day hint, and multi-day ranges never carry times,
                // even when the pickers hold values.
                if (fromTimePicker != null && TimeSpanStackLayout.IsVisible && AtLeastOneMinute(fromTimePicker.Time)) { 
                    fromtime = DateTimeConverter.ConvertTimeToProgressTimeString(fromTimePicker.Time);
                }
                // With the to-date hidden, as for types with required times, the request is a
                // single day ending on the from-date.
                var todate = toDatePicker.IsVisible ? DateTimeConverter.ConvertDateToProgressDateString(toDatePicker.Date) : fromdate;
                string totime = null;
                if (toTimePicker != null && TimeSpanStackLayout.IsVisible && AtLeastOneMinute(toTimePicker.Time))
                {
                    totime = DateTimeConverter.ConvertTimeToProgressTimeString(toTimePicker.Time);
                }

                var absence = selectedType.Name;
                var absence_code = selectedType.Code;
                // No substitute applies when no real employee is chosen (nobody or the
                // placeholder) or the checkbox says "yes". Otherwise substitution is
                // "FirmNumber/PersonalNumber": firm 1 and personal number 234 give "1/234".
                bool nosubstitution = !(chosenSubstitution != null && !chosenSubstitution.IsPlaceholder) || "yes" == noSubstitutionCheckBox?.Value;
                var substitution = nosubstitution ? "" : (chosenSubstitution.FirmNumber.ToString() + "/" + chosenSubstitution.PersonalNumber.ToString());
                var info = Remark.Text ?? "";


                try
                {
                    var session = SessionHandling.Instance?.LoggedOnUser?.UserSession;
                    var reqModel = new CheckAbsenceRequestModel()
                    {
                        Session = session,
                        Data = new AbsenceRequestModel()
                        {
                            FromTime = fromtime,
                            ToTime = totime,
                            FromDate = fromdate,
                            ToDate = todate,
                            Absence = absence,
                            AbsenceCode = absence_code,
                            Substitution = substitution,
                            NoSubstitution = nosubstitution,
                            Info = info
                        }
                    };

                    // First step: the check endpoint. Only the type of the first returned message
                    // is examined.
                    var (responseModel, responseStatus) = await MiddlewareRequest.PostToMiddleware<CheckAbsenceResponseModel>("absence/checkVacationRequest", reqModel);
                    if (responseStatus == HttpStatusCode.OK)
                    {
                        if (responseModel.Messages != null && responseModel.Messages.Length > 0)
                        {
                            var status = responseModel.Messages[0].Type;
                            // An error stops the flow and shows the server's message. The form
                            // stays as it is, so the user can correct it and press Continue again.
                            if ("error" == status)
                            {
                                SetActivityIndicatorRunning(false);

                                Message errorMessage = new Message
                                {
                                    Title = "Fehler",
                                    TitleId = 25,
                                    Text = responseModel.Messages[0].Message,
                                    ConfirmText = "OK",
                                    ConfirmTextId = 24
                                };
                                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, errorMessage);
                            }
                            else if ("warning" == status)
                            {
                                SetActivityIndicatorRunning(false);

                                // A warning needs confirmation. OK sends the same Data object to
                                // the create step, and cancel only closes the dialog.
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    bool isOK = await DisplayAlert(Language.GetTextById(57, "Weiterleiten"), responseModel.Messages[0].Message, Language.GetTextById(24, "OK"), Language.GetTextById(48, "Abbrechen"));
                                    if (isOK)
                                    {
                                        SendAbsenceRequest(reqModel.Data);
                                    }
                                }); 
                            }
                        }
                        else
                        {
                            SetActivityIndicatorRunning(false);

                            // No messages means the check passed, and the create request follows
                            // at once.
                            SendAbsenceRequest(reqModel.Data);
                        }
                    }
                    else
                    {
                        // A status other than OK is thrown, so it shows the same connection error
                        // as a transport failure.
                        throw new Exception($"Failed Middleware Post request {"absence/checkVacationRequest"}[{responseStatus}]");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    SetActivityIndicatorRunning(false);

                    Message errorMessage = new Message
                    {
                        Title = "Verbindungsfehler",
                        TitleId = 31,
                        Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
                        TextId = 32,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    };
                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, errorMessage);
                }
            }
            else
            {
                Message errorMessage = new Message
                {
                    Title = "Pflichtfeld nicht ausgefüllt",
                    TitleId = 29,
                    Text = errorText,
                    ConfirmText = "OK",
                    ConfirmTextId = 24
                };
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, errorMessage);
                SetActivityIndicatorRunning(false);
            }
        }
        /// <summary>
        /// Second step: posts the checked data to "absence/create". The dialog starts as an error.
        /// Any "success" message switches the title and marks success. Texts of success and error
        /// messages are joined by newlines, and other types are ignored. Example: one success and
        /// one error message show "Erfolgreich" with both texts. On success the page is popped
        /// after the message is shown, and the finally block hides the indicator in every outcome.
        /// </summary>
        async void SendAbsenceRequest(AbsenceRequestModel absence){
            try 
            {
                var session = SessionHandling.Instance?.LoggedOnUser?.UserSession;

                var reqBody = new AbsenceCreateRequestModel()
                {
                    Session = session,
                    Data = absence
                };

                var (responseModel, responseStatus) = await MiddlewareRequest.PostToMiddleware<CheckAbsenceResponseModel>("absence/create", reqBody);
                if (responseStatus == HttpStatusCode.OK)
                {    
                    bool success = false;
                    Message message = new Message
                    {
                        Title = "Fehler",
                        TitleId = 25,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    };

                    if (responseModel?.Messages?.Length > 0)
                    {
                        foreach(var responseMessage in responseModel.Messages)
                        {
                            if ( "success" == responseMessage.Type) {
                                message.Title = "Erfolgreich";
                                message.TitleId = 34;
                                success = true;
                                message.Text = string.IsNullOrEmpty(message.Text) ? responseMessage.Message : message.Text + "\n" + responseMessage.Message;
                            } else if ( "error" == responseMessage.Type) {
                                message.Text = string.IsNullOrEmpty(message.Text) ? responseMessage.Message : message.Text + "\n" + responseMessage.Message;
                            }
                        }
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, message);
                        if(success) {
                            PopPage();
                        }
                    });
                }
                else
                {
                    throw new Exception($"Failed Middleware POST request {"absence/create"}[{responseStatus}]");
                }
            }
            catch (Exception)
            {
                Message errorMessage = new Message
                {
                    Title = "Verbindungsfehler",
                    TitleId = 31,
                    Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
                    TextId = 32,
                    ConfirmText = "OK",
                    ConfirmTextId = 24
                };
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, errorMessage);
            }
            finally {
               SetActivityIndicatorRunning(false);
            }
        }
        
        /// <summary>
        /// Only the Hours and Minutes parts count, so 00:00:30 and exactly one day both return
        /// false.
        /// </summary>
        private bool AtLeastOneMinute(TimeSpan time)
        {
            return time.Hours != 0 || time.Minutes != 0;
        }

        /// <summary>
        /// Pops only when the page's parent is a NavigationPage, and otherwise does nothing.
        /// </summary>
        private void PopPage()
        {
            if (Parent is NavigationPage navigation)
            {
                navigation.PopAsync();
            }
        }

        /// <summary>
        /// The change is posted to the main thread, so the method can be called from async
        /// continuations.
        /// </summary>
        private void SetActivityIndicatorRunning(bool flag)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ActivityIndicator.IsRunning = flag;
                ActivityIndicator.IsVisible = flag;
            });
        }

        /// <summary>
        /// Every text change clears chosenSubstitution, so a choice counts only when it is made
        /// after the last edit. Typed input filters the suggestions, and any other reason closes
        /// the list.
        /// </summary>
        void TextChanged(dotMorten.Xamarin.Forms.AutoSuggestBox sender, dotMorten.Xamarin.Forms.AutoSuggestBoxTextChangedEventArgs args)
        {
            chosenSubstitution = null;
            if (args.Reason == dotMorten.Xamarin.Forms.AutoSuggestionBoxTextChangeReason.UserInput)
            {
                // Example: typing "ann" keeps, in any letter case, each employee whose
                // FullIdentification contains "ann", plus the placeholder, which is always
                // offered.
                var sourceList = Substitutions.FindAll(emp => IsFound(emp, sender.Text) || emp.IsPlaceholder);
                sender.ItemsSource = sourceList;
            }
            else
            {
                sender.ItemsSource = null;
                sender.IsSuggestionListOpen = false;
            }
        }

        bool IsFound(Employee emp, string searchText)
        {
            // Case-insensitive substring match, done by lowering both sides.
            return emp.FullIdentification.ToLower().Contains(searchText.ToLower());
        }
        /// <summary>
        /// Stores the picked employee, which may be the placeholder. DoRequest treats the
        /// placeholder as no substitute.
        /// </summary>
        void SuggestionChosen(dotMorten.Xamarin.Forms.AutoSuggestBox sender, dotMorten.Xamarin.Forms.AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            sender.Text = args.SelectedItem.ToString();
            chosenSubstitution = (Employee)args.SelectedItem;
        }

        /// <summary>
        /// Handles a submitted query that has no picked suggestion. The typed text is matched
        /// against every entry in Substitutions.
        /// </summary>
        void QuerySubmitted(dotMorten.Xamarin.Forms.AutoSuggestBox sender, dotMorten.Xamarin.Forms.AutoSuggestBoxQuerySubmittedEventArgs args)
        {
            if (args.ChosenSuggestion != null)
            {
                // User selected an item from the suggestion list
                // handled by SuggestionChosen event
            }
            else
            {
                chosenSubstitution = null;
                if (!string.IsNullOrEmpty(args.QueryText)){
                    // Unlike TextChanged, this does not always add the placeholder. It counts
                    // toward the single match only when its own text matches.
                    var sourceList = Substitutions.FindAll(emp => IsFound(emp, args.QueryText));
                    // A typed query is accepted only when it matches exactly one employee. With
                    // zero or several matches no substitute is chosen. As in SuggestionChosen, the
                    // choice is made after Text is set, whose TextChanged resets it.
                    if(sourceList.Count == 1) {
                        sender.TextMemberPath = sourceList[0].ToString();
                        sender.Text = sourceList[0].ToString();
                        chosenSubstitution = sourceList[0];
                    }
                }
            }
        }

        /// <summary>
        /// Cleans the remark by removing every run of characters outside the allowed set: word
        /// characters, umlauts, the listed punctuation and whitespace, including newlines. Example:
        /// "Arzt ☺" becomes "Arzt ". Assigning Remark.Text can raise this handler again, but a
        /// second pass finds nothing more to remove, so the text settles.
        /// </summary>
        void OnTextChanged (object sender, TextChangedEventArgs args) 
        {
            if(args?.NewTextValue != null)
            {
                Remark.Text = Regex.Replace(args.NewTextValue, @"[^\wÄÖÜäöü€@!""€§$%&/()=?^{\[\]}\\\n*+~'#;:_,.\-\s×÷]+", "");
            }
        }
    }
}
