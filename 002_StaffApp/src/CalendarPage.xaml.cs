/*
 * Drives a Xamarin.Forms screen where staff browse their recorded working times on a month
 * calendar and open, create or delete time bookings for the selected day. Showing a month starts a
 * shared stopwatch and timer; when it fires, GetInformationOfDisplayedMonth fetches that month's
 * marker days once and OnMonthlyInformationReceived turns them into coloured calendar
 * appointments. Selecting a day calls GetBookingsOfDay, and OnDailyTimesReceived fills the day
 * list, the editable date range and the time-balance tiles. The permission level from the month
 * response gates every action: 1 loads day details, 2 allows editing inside the range, 3 adds the
 * new-item button and 4 adds a delete button. Saving or deleting a booking clears the month cache
 * and reloads both the month and the day.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StaffApp.Calendar;
using StaffApp.Models.Time;
using StaffApp.UIElements;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Input.Calendar;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp
{
    public partial class CalendarPage : ContentPage, INotifyPropertyChanged
    {

        /// <summary>
        /// Used in two ways: as the grid row that holds the time-balance tiles or the no-permission
        /// notice, and as an index into MainGrid.Children when a child is removed.
        /// </summary>
        private const int dayListViewRow = 2;
        /// <summary>
        /// Star weight of the row that AddNewItemButton appends for the button bar. It is not a row
        /// count.
        /// </summary>
        private const int initialRows = 3;
        /// <summary>
        /// First-of-month keys for months already requested, so each month is fetched only once
        /// until the cache is cleared. A key is added before the request and removed again if the
        /// request fails.
        /// </summary>
        private readonly List<DateTime> monthsLoaded = new List<DateTime>();

        /// <summary>
        /// Collection bound to the calendar's AppointmentsSource. It is replaced after each
        /// successful month response and cleared when the displayed year changes in year view.
        /// </summary>
        private ObservableCollection<Appointment> appointmentList = new ObservableCollection<Appointment>();

        /// <summary>
        /// Authorization level from the last successful month response. It starts at -1 so
        /// OnMonthlyInformationReceived can tell its first successful response apart. Comparisons
        /// such as &gt;= 2 and &gt;= 4 gate editing and deleting.
        /// </summary>
        private int permission = -1;
        /// <summary>
        /// Shared by every timer that StartTimerForMonthCall starts. A timer loads the month only
        /// while the stopwatch is running, and stopping it ends all of them.
        /// </summary>
        private readonly Stopwatch stopwatch = new Stopwatch();

        /// <summary>
        /// Set once the time-balance row has been inserted. AddNewItemButton reads it to put the
        /// button one row lower.
        /// </summary>
        private bool timeBalanceAdded = false;

        /// <summary>
        /// Added to absoluteLayout while a month request runs. Every path in
        /// OnMonthlyInformationReceived and every failure path removes it again.
        /// </summary>
        private readonly LoadingOverlay loadingOverlay = new LoadingOverlay("");

        /// <summary>
        /// Editable date range for bookings, taken from the last day response. While both are null,
        /// the nullable comparisons in OpenMyTimeBookingInputPage and SetVisibilityForNewItemButton
        /// are false, so only the read-only page opens and the new button stays disabled.
        /// </summary>
        private DateTime? bookingPeriodStart = null;
        private DateTime? bookingPeriodEnd = null;

        /// <summary>
        /// Sets up the page before any data arrives. The calendar starts on today, but no month is
        /// fetched until OnAppearing starts the timer.
        /// </summary>
        public CalendarPage()
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            Title = Language.GetTextById(305, "Meine Arbeitszeiten");
            // The binding context is assigned before InitializeComponent, so bindings in the XAML
            // resolve against this page, for example to TimeBalanceList.
            BindingContext = this;
            InitializeComponent();
            DayListView.HasSubtitle = true;
            DayListView.ItemSelected += OnBookingSelected;
            // The calendar calls EvaluateCellStyle for every header, title and day cell it
            // renders.
            MyTimesCalendar.SetStyleForCell = EvaluateCellStyle;
            MyTimesCalendar.SelectedDate = DateTime.Today;
            TimeBalanceFrames = new List<Frame>();
        }


        private AutoTranslationButton newItemButton = null;

        /// <summary>
        /// Builds the right-aligned new-item button bar and adds a new grid row for it. The row
        /// depends on whether the time-balance row has already pushed the day list down.
        /// </summary>
        private void AddNewItemButton()
        {
            StackLayout buttonLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(5, 4, 10, 7),
                BackgroundColor = App.Blank
            };

            newItemButton = new AutoTranslationButton() { TextColor = App.ButtonText, Text = Language.GetTextById(47,"+NEU"), BackgroundColor = App.Action, BorderColor = Color.Transparent, BorderWidth = 0, VerticalOptions = LayoutOptions.End };
            newItemButton.Clicked += OnNewItemButtonClicked;

            // Corner radius and padding spaces differ by platform. Other platforms keep the button
            // defaults.
            if (Device.RuntimePlatform == Device.iOS)
            {
                newItemButton.CornerRadius = 10;
                newItemButton.LeadingSpaces = 2;
                newItemButton.TrailingSpaces = 2;
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                newItemButton.CornerRadius = 5;
            }
            buttonLayout.Children.Add(newItemButton);
            // Grid changes are posted to the main thread because callers may run after an awaited
            // network call.
            Device.BeginInvokeOnMainThread(() =>
            {
                MainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(initialRows, GridUnitType.Star) });
                // With the balance row inserted, the day list sits in row 3, so the button goes to
                // row 4. Otherwise it goes to row 3. Both use column 3, the rightmost of the four
                // columns used elsewhere.
                if (timeBalanceAdded)
                {
                    MainGrid.Children.Add(buttonLayout, 3, 4);
                }
                else
                {
                    MainGrid.Children.Add(buttonLayout, 3, 3);
                }
            });
        }

        /// <summary>
        /// Fetches the marker days for the month the calendar shows, unless that month is already
        /// cached, and hands a successful response to OnMonthlyInformationReceived. async void
        /// means callers do not wait, and every exception has to be handled here.
        /// </summary>
        private async void GetInformationOfDisplayedMonth()
        {
            // Normalises the display date to the first of its month, so any date in the month
            // gives the same cache key.
            DateTime displayedMonth = new DateTime(MyTimesCalendar.DisplayDate.Year, MyTimesCalendar.DisplayDate.Month, 1);
            // A cached month returns at once without showing the overlay or calling the
            // middleware.
            if (!monthsLoaded.Contains(displayedMonth))
            {
                absoluteLayout.Children.Add(loadingOverlay);
                // The key is recorded before the await, so a second trigger for the same month
                // during the request is skipped.
                monthsLoaded.Add(displayedMonth);
                try
                {
                    // The session, year and month go to the middleware. Only HTTP 200 counts as
                    // success.
                    var (responeModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<TimesInfoOfMonthResponseModel>("time/MyTimesInfoOfMonth",
                       new TimeUriParameterModel { Session = SessionHandling.Instance.LoggedOnUser.UserSession, Year = displayedMonth.Year, Month = displayedMonth.Month });
                    if (responseStatus == HttpStatusCode.OK)
                    {
                        OnMonthlyInformationReceived(responeModel);
                    }
                    else
                    {
                        throw new Exception(string.Format("Failed middleware call {0} [{1}]", "time/MyTimesInfoOfMonth", responseStatus));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    // Removing the key again lets a later timer tick or view change retry this
                    // month.
                    monthsLoaded.Remove(displayedMonth);
                    Action callback = null;
                    // For XHRErrorException with any error code other than
                    // MiscConstants.xhrErrorJsonOrBackend, closing the message logs the user out
                    // and returns to login. Every other error just shows the message.
                    if (ex is XHRErrorException && ((XHRErrorException)ex).ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
                    {
                        callback = () => SessionHandling.Instance.LogOutAndReturnToLogin();
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        absoluteLayout.Children.Remove(loadingOverlay);
                        // The status exception thrown above starts with "Failed middleware call",
                        // and the case-insensitive StartsWith matches it, so a non-200 status
                        // shows the fixed no-connection text instead of the raw exception message.
                        // Flurl HTTP exceptions get the same text.
                        if (ex.Message.StartsWith("Failed Middleware", true, CultureInfo.InvariantCulture) || (ex is Flurl.Http.FlurlHttpException))
                        {
                            MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message()
                            {
                                Title = "Verbindungsfehler",
                                TitleId = 31,
                                Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
                                TextId = 32,
                                ConfirmText = "OK",
                                ConfirmTextId = 24
                            }, callback);
                        }
                        else
                        {
                            MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message()
                            {
                                Title = "Verbindungsfehler",
                                TitleId = 31,
                                Text = ex.Message,
                                ConfirmText = "OK",
                                ConfirmTextId = 24
                            }, callback);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Delays the month load until the calendar has stayed on a month for about a second, so a
        /// quick swipe across several months does not request each one.
        /// </summary>
        private void StartTimerForMonthCall()
        {
            // If the stopwatch is already running it is not restarted, so the delay counts from
            // the first of several quick calls.
            if (!stopwatch.IsRunning)
            {
                stopwatch.Restart();
            }
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                // Elapsed.Seconds is the integer seconds part, so the comparison with 0.5 is true
                // once it reaches 1. The first tick fires after one second.
                if (stopwatch.IsRunning && stopwatch.Elapsed.Seconds >= 0.5)
                {
                    stopwatch.Stop();
                    GetInformationOfDisplayedMonth();
                }
                // The timer keeps firing every second while the stopwatch runs and ends once it
                // has stopped. Each call to this method starts another timer, and all of them
                // share the one stopwatch.
                return stopwatch.IsRunning;
            });
        }

        private void OnNewItemButtonClicked(object sender, EventArgs e) => OpenMyTimeBookingInputPage();
        /// <summary>
        /// The list selection is cleared at once so the same row can be tapped again. Info rows
        /// open nothing, while booking rows open the booking by its RowId.
        /// </summary>
        private void OnBookingSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is CalendarListElement selected)
            {
                ((ListView)sender).SelectedItem = null;
                if (!selected.IsInfo)
                {
                    OpenMyTimeBookingInputPage(selected.RowId);
                }
                else
                {
                    DayListView.SelectedItem = null;
                }
            }
        }

        /// <summary>
        /// Opens the editable input page or the read-only display page for the selected day. A null
        /// rowId means a new booking.
        /// </summary>
        private async void OpenMyTimeBookingInputPage(string rowId = null)
        {
            if (Parent is NavigationPage navigationPage)
            {
                // Editing needs the selected date inside the booking range, both ends inclusive,
                // and permission of at least 2. A null range bound makes the comparison false, so
                // the display page opens.
                if (MyTimesCalendar.SelectedDate >= bookingPeriodStart && MyTimesCalendar.SelectedDate <= bookingPeriodEnd && permission >= 2)
                {
                    MyTimeBookingInputPage timeBookingInputPage = CreateMyTimeBookingInputPage();
                    await timeBookingInputPage.Init(MyTimesCalendar.SelectedDate.Value, rowId);
                    // The page is initialised first and pushed on the main thread afterwards.
                    Device.BeginInvokeOnMainThread(async () => await PushToStackWithRefreshOnPopAsync(timeBookingInputPage, navigationPage));
                }
                else
                {
                    MyTimeBookingDisplayPage timeBookingDisplayPage = new MyTimeBookingDisplayPage();
                    await timeBookingDisplayPage.Init(rowId);
                    Device.BeginInvokeOnMainThread(async () => await PushToStackWithRefreshOnPopAsync(timeBookingDisplayPage, navigationPage));
                }
            }
            else
            {
                throw new NotImplementedException("Currently only supports NavigationPage");
            }
        }

        /// <summary>
        /// Style callback for the calendar. Font sizes depend on the platform and stay 0 on
        /// platforms other than iOS and Android.
        /// </summary>
        private CalendarCellStyle EvaluateCellStyle(CalendarCell cell)
        {
            double cellFontSize = 0;
            double headerFontSize = 0;
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    cellFontSize = 14;
                    headerFontSize = 14;
                    break;
                case Device.Android:
                    cellFontSize = 15;
                    headerFontSize = 15;
                    break;
                default:
                    break;
            }


            // Header, day and title cells get their own styles. Any other cell type gets null.
            switch (cell.Type)
            {
                case CalendarCellType.Header:
                    CalendarCellStyle headerStyle = new CalendarCellStyle
                    {
                        BackgroundColor = App.Blank,
                        FontSize = headerFontSize,
                        HorizontalTextAlignment = TextAlignment.Center,
                        FontAttributes = FontAttributes.Bold,
                        TextColor = App.MyTimesDayName
                    };

                    switch (Device.RuntimePlatform)
                    {

                        case Device.iOS:
                            headerStyle.Padding = new Thickness(10, 3, 10, 3);
                            break;
                        case Device.Android:
                            headerStyle.Padding = new Thickness(0, 3, 0, 3);
                            break;
                        default:
                            headerStyle.Padding = new Thickness(0, 3, 0, 3);
                            break;
                    }
                    return headerStyle;
                case CalendarCellType.Day:
                    CalendarCellStyle dayStyle = new CalendarCellStyle
                    {
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        FontSize = cellFontSize,
                        FontAttributes = FontAttributes.Bold,
                        TextColor = App.AccentedText,
                        Padding = new Thickness(5, 5, 5, 5),
                        BorderColor = Color.Transparent,
                        BorderThickness = new Thickness(0),
                    };
                    if (cell is CalendarDayCell dayCell)
                    {
                        if (!dayCell.IsFromCurrentMonth)
                        {
                            dayStyle.TextColor = App.MyTimesCurrentMonth;
                        }
                        // Today's background is set before the selection check, so when today is
                        // also selected the selected colours win.
                        if (dayCell.IsToday)
                        {
                            dayStyle.BackgroundColor = App.MyTimesCurrentDay;
                        }
                        if (dayCell.IsSelected)
                        {
                            dayStyle.BackgroundColor = App.MyTimesSelectedDay;
                            dayStyle.TextColor = App.BarText;
                        }
                    }
                    return dayStyle;
                case CalendarCellType.Title:
                    return new CalendarCellStyle
                    {
                        Padding = new Thickness(0, 0, 0, 0),
                        TextColor = App.MyTimesTitle,
                    };
                default:
                    break;
            }
            // Reached only by cell types that the switch does not handle.
            return null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Starts the delayed month load each time the page appears. The month cache stops a
            // month from being fetched again after returning from a pushed page.
            StartTimerForMonthCall();
        }

        /// <summary>
        /// Builds the input page and wires its callbacks back to this page: the required-field
        /// error, deletion and the continue action that saves through SendToProgress.
        /// </summary>
        private MyTimeBookingInputPage CreateMyTimeBookingInputPage()
        {
            ToolbarItem deleteButton = new ToolbarItem { IconImageSource = "delete_white.png" };
            MyTimeBookingInputPage myTimeBookingInput = new MyTimeBookingInputPage();
            // The delete toolbar item is attached only at permission 4 or higher. Its Clicked
            // handler is wired in every case but is reachable only when the item is shown.
            if (permission >= 4)
            {
                myTimeBookingInput.DeleteItem = deleteButton;
            }
            // Shows the required-fields message on the input page itself.
            myTimeBookingInput.FailElementSuccessAction = () => ShowRequiredFieldsError(myTimeBookingInput);
            deleteButton.Clicked += (object sender, EventArgs args) => Delete(myTimeBookingInput);
            // Continue saves only when CheckShownLists passes. Otherwise it warns about required
            // fields and re-enables continue and the input panel so the user can correct them. A
            // page that is not an InputPage does nothing.
            myTimeBookingInput.ActionToContinue = (SimpleInputPage page) =>
            {
                if (page is InputPage inputPage)
                {
                    // A passing check leaves re-enabling the controls to SendToProgress, which
                    // does it only on failure.
                    if (inputPage.CheckShownLists())
                    {
                        SendToProgress(myTimeBookingInput);
                    }
                    else
                    {
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(page, new Message()
                        {
                            Title = "Pflichtfelder wurden nicht ausgefüllt!",
                            TitleId = 231,
                            Text = "Bitte füllen Sie fehlende Pflichtfelder aus und leiten Sie erneut weiter.",
                            TextId = 232,
                            ConfirmText = "OK",
                            ConfirmTextId = 24
                        });
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            inputPage.ContinueIsEnabled = true;
                            inputPage.InputPanelIsEnabled = true;
                        });
                    }
                }

            };
            return myTimeBookingInput;
        }

        /// <summary>
        /// Replaces the day area with a lock image and the server's message when the times feature
        /// is not available to the user.
        /// </summary>
        private void AddNoPermissionInfo(string message)
        {
            StackLayout noPermissionStackLayout = new StackLayout
            {
                Padding = new Thickness(1),
                Margin = new Thickness(20),
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                Children =
                {
                    new Image
                    {
                        Source = "lock.png",
                        Aspect = Aspect.AspectFit,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center
                    },
                    new Label
                    {
                        Text = message,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center
                    }
                }
            };

            Device.BeginInvokeOnMainThread(() =>
            {
                // RemoveAt takes an index into MainGrid.Children, not a row number. The removed
                // child is whichever child was added third.
                MainGrid.Children.RemoveAt(dayListViewRow);
                MainGrid.Children.Add(noPermissionStackLayout, 0, dayListViewRow);
                Grid.SetColumnSpan(noPermissionStackLayout, 4);
            });
        }

        /// <summary>
        /// Turns the month response into calendar appointments and records the permission level. It
        /// handles server errors and missing permission, and on the first successful response also
        /// loads the selected day.
        /// </summary>
        private void OnMonthlyInformationReceived(TimesInfoOfMonthResponseModel response)
        {
            try
            {
                // A server "error" status shows either the no-permission view (Authorization 0) or
                // a message, then clears the whole month cache so later display changes try again.
                if ("error" == response.Status)
                {
                    if (response.Authorization == 0) //mityimes is deactivated or not granted
                    {
                        AddNoPermissionInfo(response.Message);
                    }
                    else
                    {
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message()
                        {
                            Title = "Fehler",
                            TitleId = 25,
                            Text = response.Message,
                            ConfirmText = "OK",
                            ConfirmTextId = 24
                        });
                    }

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        monthsLoaded.Clear();
                        absoluteLayout.Children.Remove(loadingOverlay);
                    });
                    return;
                }

                // Get the old appointments
                List<Appointment> appointments = appointmentList.ToList();
                // True only while permission still holds its starting -1, so only the first
                // successful response loads the day automatically. Later day loads come from
                // selection changes and saves.
                bool isFirstCallOfMonth = (permission < 0);
                permission = response.Authorization;
                // Authorization 0 or lower falls to the else branch, which detaches the calendar
                // handlers, so no more month or day requests follow from calendar interaction.
                if (permission > 0)
                {
                    foreach (string error in response.Errors)
                    {
                        // Each list holds dates as two-digit day, two-digit month and four-digit
                        // year separated by dots. Any other shape throws FormatException, which
                        // the outer catch reports as an error message. Each category adds one
                        // single-day appointment per date in its own colour, and appointments from
                        // months loaded earlier stay in the list.
                        DateTime dt = DateTime.ParseExact(error, "dd.MM.yyyy", CultureInfo.InvariantCulture);
                        Appointment appointment = new Appointment()
                        {
                            StartDate = dt,
                            EndDate = dt,
                            Color = App.MyTimesErrorAppointment
                        };
                        appointments.Add(appointment);
                    }
                    foreach (string hint in response.Hints)
                    {
                        DateTime dt = DateTime.ParseExact(hint, "dd.MM.yyyy", CultureInfo.InvariantCulture);
                        Appointment appointment = new Appointment()
                        {
                            StartDate = dt,
                            EndDate = dt,
                            Color = App.MyTimesHintAppointment
                        };
                        appointments.Add(appointment);
                    }
                    foreach (string approval in response.Approvals)
                    {
                        DateTime dt = DateTime.ParseExact(approval, "dd.MM.yyyy", CultureInfo.InvariantCulture);
                        Appointment appointment = new Appointment()
                        {
                            StartDate = dt,
                            EndDate = dt,
                            Color = App.MyTimesApproveAppointment
                        };
                        appointments.Add(appointment);
                    }
                    foreach (string info in response.Informations)
                    {
                        DateTime dt = DateTime.ParseExact(info, "dd.MM.yyyy", CultureInfo.InvariantCulture);
                        Appointment appointment = new Appointment()
                        {
                            StartDate = dt,
                            EndDate = dt,
                            Color = App.MyTimesInfoAppointment
                        };
                        appointments.Add(appointment);
                    }
                    foreach (string day in response.Bookings)
                    {
                        DateTime dt = DateTime.ParseExact(day, "dd.MM.yyyy", CultureInfo.InvariantCulture);
                        Appointment appointment = new Appointment()
                        {
                            StartDate = dt,
                            EndDate = dt,
                            Color = App.MyTimesBookingAppointment
                        };
                        appointments.Add(appointment);
                    }
                    // Special days are the only category checked for null and the only one marked
                    // all-day.
                    if (response.SpecialDays != null)
                    {
                        foreach (string special in response.SpecialDays)
                        {
                            DateTime dt = DateTime.ParseExact(special, "dd.MM.yyyy", CultureInfo.InvariantCulture);
                            Appointment appointment = new Appointment()
                            {
                                StartDate = dt,
                                EndDate = dt,
                                Color = App.MyTimesSpecialAppointment,
                                IsAllDay = true
                            };
                            appointments.Add(appointment);
                        }
                    }
                    // A new collection is built and bound so the calendar receives the merged set
                    // at once. The overlay is removed in the same step.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        appointmentList = new ObservableCollection<Appointment>(appointments);
                        MyTimesCalendar.AppointmentsSource = appointmentList;
                        absoluteLayout.Children.Remove(loadingOverlay);
                    });

                    // Reached only after a successful response with positive permission.
                    if (isFirstCallOfMonth)
                    {
                        GetBookingsOfDay(MyTimesCalendar.SelectedDate.Value);
                    }
                }
                else
                {
                    // Without permission the overlay still has to go. Detaching the three handlers
                    // stops selection, display-date and view changes from starting more requests.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        absoluteLayout.Children.Remove(loadingOverlay);
                        MyTimesCalendar.SelectionChanged -= CalendarSelectionChanged;
                        MyTimesCalendar.DisplayDateChanged -= DisplayDateChanged;
                        MyTimesCalendar.ViewChanged -= MyTimesCalendarViewChanged;
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                Device.BeginInvokeOnMainThread(() =>
                {
                    absoluteLayout.Children.Remove(loadingOverlay);
                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, CreateConnectionErrorMessage(ex));
                });
            }
        }

        /// <summary>
        /// Uses the fixed no-connection text when the message starts with "Failed Middleware",
        /// ignoring case, and the exception's own message otherwise.
        /// </summary>
        private static Message CreateConnectionErrorMessage(Exception ex)
        {
            // Matches the "Failed middleware request/call/post request" messages thrown in this
            // page, so non-200 statuses get the generic text.
            if (ex.Message.StartsWith("Failed Middleware", true, CultureInfo.InvariantCulture))
            {
                return new Message()
                {
                    Title = "Verbindungsfehler",
                    TitleId = 31,
                    Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
                    TextId = 32,
                    ConfirmText = "OK",
                    ConfirmTextId = 24
                };
            }
            else
            {
                return new Message()
                {
                    Title = "Verbindungsfehler",
                    TitleId = 31,
                    Text = ex.Message,
                    ConfirmText = "OK",
                    ConfirmTextId = 24
                };
            }
        }

        /// <summary>
        /// Loads the selected day's bookings, info rows, balances and editable range, and hands a
        /// successful response to OnDailyTimesReceived. Exceptions thrown while handling the
        /// response, such as parse errors, are caught here too.
        /// </summary>
        private async void GetBookingsOfDay(DateTime day)
        {
            try
            {
                var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<TimesOfDayResponseModel>("time/MyTimesOfDay",
                 new TimeUriParameterModel { Session = SessionHandling.Instance.LoggedOnUser.UserSession, Year = day.Year, Month = day.Month, Day = day.Day });
                if (responseStatus == HttpStatusCode.OK)
                {
                    OnDailyTimesReceived(responseModel);
                }
                else
                {
                    throw new Exception(string.Format("Failed middleware request {0} [{1}]", "time/MyTimesOfDay", responseStatus));
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                Action callback = null;
                // Same logout rule as the month request: any XHRErrorException whose code is not
                // xhrErrorJsonOrBackend logs out after the message is closed.
                if (ex is XHRErrorException && ((XHRErrorException)ex).ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
                {
                    callback = () => SessionHandling.Instance.LogOutAndReturnToLogin();
                }
                Device.BeginInvokeOnMainThread(() => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, CreateConnectionErrorMessage(ex), callback));
            }
        }

        /// <summary>
        /// Enables the new button only when the selected date is inside the booking range. The
        /// button's permission check was already done when it was created.
        /// </summary>
        private void SetVisibilityForNewItemButton()
        {
            if (newItemButton != null)
            {
                // When either range bound is null, the inner comparison is false, its negation is
                // true, and the button is disabled.
                if (!(MyTimesCalendar.SelectedDate <= bookingPeriodEnd && MyTimesCalendar.SelectedDate >= bookingPeriodStart))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        newItemButton.IsEnabled = false;
                        newItemButton.BackgroundColor = App.DisabledButton;
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        newItemButton.IsEnabled = true;
                        newItemButton.BackgroundColor = App.Action;
                    });
                }
            }
        }

        /// <summary>
        /// Builds the day list from the response in this order: special days first, then info rows,
        /// then bookings. It also updates the booking range and either creates or refreshes the
        /// balance tiles, or sets up the new button when there are no balances.
        /// </summary>
        private void OnDailyTimesReceived(TimesOfDayResponseModel response)
        {
            List<CalendarListElement> dayBookings = new List<CalendarListElement>();

            // Both bounds are replaced on every day response, so edit permission follows the range
            // of the last day loaded.
            bookingPeriodStart = DateTime.ParseExact(response.EditFromDate, "dd.MM.yyyy", CultureInfo.InvariantCulture);
            bookingPeriodEnd = DateTime.ParseExact(response.EditUntilDate, "dd.MM.yyyy", CultureInfo.InvariantCulture);

            // Info rows are marked IsInfo, so tapping them opens nothing. A Kind outside the four
            // handled values leaves the row without an image.
            foreach (TimesOfDayInfosModel info in response.InfoList)
            {
                CalendarListElement element = new CalendarListElement
                {
                    Title = info.Message,
                    IsInfo = true
                };
                switch (info.Kind)
                {
                    case "Fehler":
                        element.ImageSource = "mytimes_error.png";
                        break;
                    case "Hinweis":
                        element.ImageSource = "mytimes_hint.png";
                        break;
                    case "Information":
                        element.ImageSource = "mytimes_info.png";
                        break;
                    case "Genehmigung":
                        element.ImageSource = "mytimes_approval.png";
                        break;
                    default:
                        break;
                }
                dayBookings.Add(element);
            }
            foreach (TimesOfDayBookingsModel booking in response.Bookings)
            {
                string comingReasonDescription = booking.ComingReasonDescription;
                string leavingReasonDescription = booking.LeavingReasonDescription;
                string reasonOutput = "";
                // Builds the reason subtitle. If both reasons exist it is "coming-label: A /
                // leaving-label: B", otherwise it is whichever one exists. With neither it stays
                // empty.
                if (!string.IsNullOrEmpty(comingReasonDescription) || !string.IsNullOrEmpty(leavingReasonDescription))
                {
                    string comingReasonName = "";
                    string leavingReasonName = "";
                    if (!string.IsNullOrEmpty(comingReasonDescription))
                    {
                        comingReasonName = Language.GetTextById(113, "Kommen") + ": " + comingReasonDescription;
                    }
                    if (!string.IsNullOrEmpty(leavingReasonDescription))
                    {
                        leavingReasonName = Language.GetTextById(112, "Gehen") + ": " + leavingReasonDescription;
                    }
                    // The else branch is reached with only the coming reason, so reasonOutput
                    // becomes comingReasonName.
                    if (!string.IsNullOrEmpty(comingReasonName) && !string.IsNullOrEmpty(leavingReasonName))
                    {
                        reasonOutput = comingReasonName + " / " + leavingReasonName;
                    }
                    else
                    if (!string.IsNullOrEmpty(leavingReasonName))
                    {
                        reasonOutput = leavingReasonName;
                    }
                    else
                    {
                        reasonOutput = comingReasonName;
                    }
                }

                string startTime = booking.TimeBookingFrom;
                string endTime = booking.TimeBookingUntil;
                string absenceLabel = booking.AbsenceLabel;
                // The subtitle shows the absence label if there is one, otherwise the reason text.
                // The RowId is what the selection handler passes to the booking pages.
                CalendarListElement element = new CalendarListElement
                {
                    Title = startTime + " - " + endTime,
                    RowId = booking.RowId,
                    Subtitle = !string.IsNullOrEmpty(absenceLabel) ? absenceLabel : reasonOutput,
                    ImageSource = "mytimes_clock.png"
                };

                dayBookings.Add(element);
            }
            // With balances, the first response builds the tiles and later ones update them in
            // place. Without balances, permission 3 or higher sets up the new button here instead.
            if (response.DailyTimeBalances != null && response.DailyTimeBalances.Count > 0)
            {
                // CreateTimeBalanceView also inserts the extra row and sets up the new button, so
                // this branch does not call SetVisibilityForNewItemButton itself.
                if (TimeBalanceList == null)
                {
                    List<TimeBalanceItem> dayBalances = new List<TimeBalanceItem>();
                    foreach (TimesOfDayBalancesModel balance in response.DailyTimeBalances)
                    {
                        TimeBalanceItem item = new TimeBalanceItem
                        {
                            Title = balance.Description,
                            Value = balance.Value
                        };
                        dayBalances.Add(item);
                    }
                    TimeBalanceList = new ObservableCollection<TimeBalanceItem>(dayBalances);
                    CreateTimeBalanceView();
                }
                else
                {
                    // Updates by position. A shorter response leaves the trailing items unchanged,
                    // and a longer one indexes past the end and throws
                    // ArgumentOutOfRangeException, which GetBookingsOfDay reports.
                    int position = 0;
                    foreach (TimesOfDayBalancesModel balance in response.DailyTimeBalances)
                    {
                        TimeBalanceList[position].Value = balance.Value;
                        TimeBalanceList[position].Title = balance.Description;
                        position++;
                    }
                    SetVisibilityForNewItemButton();
                }
            }
            else
            {
                // The null check means AddNewItemButton runs only once, even though every day
                // response with no balances reaches this point.
                if (permission >= 3)
                {
                    if (newItemButton == null)
                    {
                        AddNewItemButton();
                    }
                    SetVisibilityForNewItemButton();
                }
            }
            // Each special day is inserted at index 0, so they come before all other rows in
            // reverse response order. For example, special days A and B end up as B, A, then the
            // info rows.
            if (response.SpecialDays != null)
            {
                foreach (var special in response.SpecialDays)
                {
                    CalendarListElement element = new CalendarListElement
                    {
                        Title = special.Description,
                        IsInfo = true,
                        InfoToTheRightColor = Color.Gray
                    };
                    element.ImageSource = "mytimes_event.png";
                    dayBookings.Insert(0, element);
                }
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                // The item template is set up only the first time items are assigned.
                if (DayListView.ItemsSource == null)
                {
                    DayListView.InitItemTemplate();
                }
                DayListView.ItemsSource = dayBookings;
            });
        }

        /// <summary>
        /// Created on the first day response that has balances and kept afterwards. A non-null
        /// value tells OnDailyTimesReceived to update the items instead of creating tiles.
        /// </summary>
        public ObservableCollection<TimeBalanceItem> TimeBalanceList { get; set; }

        private List<Frame> TimeBalanceFrames { get; set; }
        /// <summary>
        /// Builds one bordered tile per balance, each with a bound title label and a bound value
        /// label, and places the tiles side by side in the row at dayListViewRow. On the first call
        /// with at most three row definitions, it first inserts that row and moves the day list
        /// down.
        /// </summary>
        private void CreateTimeBalanceView()
        {
            // The null-conditional Count makes the loop skip when TimeBalanceList is null, because
            // i < null is false.
            for (int i = 0; i < TimeBalanceList?.Count; i++)
            {
                var header = new Label
                {
                    FontSize = 8,
                    TextColor = ChooseTimeBalanceColor(i),
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                header.SetBinding(Label.TextProperty, "Title");
                header.BindingContext = TimeBalanceList[i];
                var balance = new Label
                {
                    FontSize = 11,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = ChooseTimeBalanceColor(i),
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                balance.SetBinding(Label.TextProperty, "Value");
                balance.BindingContext = TimeBalanceList[i];
                Frame border = new Frame
                {
                    CornerRadius = 3,
                    BackgroundColor = Color.Transparent,
                    BorderColor = ChooseTimeBalanceColor(i),
                    HasShadow = false,
                    Padding = new Thickness(5, 5, 5, 5),
                    Margin = new Thickness(3, 3, 3, 3),
                    Content = new Grid()
                    {
                        RowDefinitions = { new RowDefinition() { Height = new GridLength(0.6, GridUnitType.Star) }, new RowDefinition() { Height = new GridLength(0.4, GridUnitType.Star) } },
                        RowSpacing = 0,
                        Children =
                        {
                            { header, 0,0 },
                            { balance, 0,1 }
                        }
                    }
                };
                TimeBalanceFrames.Add(border);
            }
            // Runs once, only while the grid still has at most three row definitions. The
            // timeBalanceAdded flag is set here, before the posted layout change runs.
            if (MainGrid.RowDefinitions.Count <= 3 && !timeBalanceAdded)
            {
                timeBalanceAdded = true;
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Removes the child at index 2 of MainGrid.Children, then inserts a 3-star row
                    // at index 2, which moves later rows down by one. DayListView is then added to
                    // row 3 across four columns, below the tile row.
                    MainGrid.Children.RemoveAt(dayListViewRow);
                    MainGrid.RowDefinitions.Insert(dayListViewRow, new RowDefinition() { Height = new GridLength(3, GridUnitType.Star) });
                    // Adding DayListView while it is still a child of the grid would give an
                    // ArgumentException, so this relies on it being the child removed just before.
                    MainGrid.Children.Add(DayListView, 0, 3);
                    Grid.SetColumnSpan(DayListView, 4);
                    if (permission >= 3)
                    {
                        if (newItemButton == null)
                        {
                            AddNewItemButton();
                        }
                        SetVisibilityForNewItemButton();
                    }
                });
            }

            // Tile i goes into column i of the balance row. Tiles are appended to
            // TimeBalanceFrames and never removed.
            Device.BeginInvokeOnMainThread(() =>
            {
                int counter = 0;
                foreach (var frame in TimeBalanceFrames)
                {
                    MainGrid.Children.Add(frame, counter, dayListViewRow);
                    // A single tile spans two columns instead of one.
                    if (TimeBalanceFrames.Count == 1)
                    {
                        Grid.SetColumnSpan(frame, 2);
                    }
                    counter++;
                }
            });
        }
        /// <summary>
        /// Colours alternate by index: even tiles use the selected-day colour and odd tiles the
        /// balance colour. For example, indices 0, 1 and 2 give selected, balance, selected.
        /// </summary>
        private Color ChooseTimeBalanceColor(int counter) => counter % 2 == 0 ? App.MyTimesSelectedDay : App.MyTimesBalance;

        /// <summary>
        /// Only pushes the page. Refreshing after a save or delete is done directly in
        /// SendToProgress and Delete.
        /// </summary>
        protected async Task PushToStackWithRefreshOnPopAsync(Page inputPage, NavigationPage navigationPage)
        {
            await navigationPage.PushAsync(inputPage);
        }

        /// <summary>
        /// Shows the selected date with the current culture's abbreviated day name, then loads its
        /// bookings when permission is at least 1. Before the first month response permission is
        /// -1, so no day request is sent.
        /// </summary>
        private void CalendarSelectionChanged(object sender, CalendarSelectionChangedEventArgs<object> e)
        {
            if (e.NewValue is DateTime selectedDate)
            {
                // Doing it here is better than trough binding
                dayDisplay.Text = selectedDate.ToString("ddd, dd.MM.yyyy");
                if (permission >= 1)
                {
                    GetBookingsOfDay(selectedDate);
                }
            }
        }

        /// <summary>
        /// In month view every display-date change restarts the delayed month load. In year view,
        /// moving to another year drops all cached months and clears the bound appointments.
        /// </summary>
        private void DisplayDateChanged(object sender, Telerik.XamarinForms.Common.ValueChangedEventArgs<object> e)
        {
            if (MyTimesCalendar.ViewMode == CalendarViewMode.Month)
            {
                StartTimerForMonthCall();
            }
            else if (MyTimesCalendar.ViewMode == CalendarViewMode.Year &&
                e.NewValue is DateTime newValue && e.PreviousValue is DateTime previousValue && newValue.Year != previousValue.Year)
            {
                // appointmentList is the collection bound to the calendar, so clearing it removes
                // the markers from the view as well.
                monthsLoaded.Clear();
                appointmentList.Clear();
            }
        }

        /// <summary>
        /// Resets the month cache and empties the current appointment collection, so the next
        /// StartTimerForMonthCall fetches the displayed month again.
        /// </summary>
        private void ClearItemsFromCalendarPage()
        {
            monthsLoaded.Clear();
            appointmentList.Clear();
        }

        /// <summary>
        /// Asks for confirmation on the input page, then deletes the booking pair by the page's
        /// RowID and refreshes the calendar and the day list.
        /// </summary>
        private void Delete(MyTimeBookingInputPage inputPage)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // DisplayAlert returns true for the confirm button (OK) and false for cancel.
                // Nothing is sent if the user cancels.
                bool answer = await inputPage.DisplayAlert(Language.GetTextById(138, "Löschen"), Language.GetTextById(328, "Wollen Sie die Zeitbuchung wirklich löschen?"), Language.GetTextById(24, "OK"), Language.GetTextById(48, "Abbrechen"));
                if (answer)
                {
                    try
                    {
                        string session = SessionHandling.Instance.LoggedOnUser.UserSession;
                        var (responseModel, responseStatus) = await MiddlewareRequest.PostToMiddleware<TimeDeleteResponseModel>("time/DeleteTimeBookingPair",
                            new TimeDeleteRequestModel { Session = session, Data = inputPage.RowID }, true);
                        if (responseStatus == HttpStatusCode.OK)
                        {
                            // A status other than "ok" shows a message, but the code still goes on
                            // to pop the page and reload the data.
                            if (responseModel.Status != "ok")
                            {
                                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message()
                                {
                                    Title = "Serverproblem",
                                    TitleId = 33,
                                    Text = "Die Zeitbuchung konnte nicht gelöscht werden.",
                                    TextId = 327,
                                    ConfirmText = "OK",
                                    ConfirmTextId = 24
                                });
                            }
                            // Pops only when the app's main page is a MasterDetailPage whose
                            // detail navigation page currently shows a MyTimeBookingInputPage.
                            if (Xamarin.Forms.Application.Current.MainPage is MasterDetailPage masterDetailPage)
                            {
                                if (masterDetailPage.Detail is NavigationPage navigationPage
                                && navigationPage.CurrentPage is MyTimeBookingInputPage)
                                {
                                    Device.BeginInvokeOnMainThread(async () => await navigationPage.PopAsync());
                                }
                            }
                            // A fresh empty collection replaces the old one before the cache is
                            // cleared. The calendar stays bound to the previous collection until
                            // the next month response binds a new one.
                            appointmentList = new ObservableCollection<Appointment>();
                            ClearItemsFromCalendarPage();
                            StartTimerForMonthCall();
                            GetBookingsOfDay(MyTimesCalendar.SelectedDate.Value);
                        }
                        else
                        {
                            throw new Exception(string.Format("Failed Middleware post request {0} [{1}] ", "time/DeleteTimeBookingPair", responseStatus));
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        Action callback = null;
                        if (ex is XHRErrorException && ((XHRErrorException)ex).ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
                        {
                            callback = () => SessionHandling.Instance.LogOutAndReturnToLogin();
                        }
                        Device.BeginInvokeOnMainThread(() => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, CreateConnectionErrorMessage(ex), callback));
                    }
                }
            });
        }

        /// <summary>
        /// Shows the standard required-fields message on the given page. It is static so the input
        /// page callback can use it with that page.
        /// </summary>
        public static void ShowRequiredFieldsError(Page page)
        {
            MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(page, new Message()
            {
                Title = "Pflichtfelder wurden nicht ausgefüllt!",
                TitleId = 231,
                Text = "Bitte füllen Sie fehlende Pflichtfelder aus und leiten Sie erneut weiter.",
                TextId = 232,
                ConfirmText = "OK",
                ConfirmTextId = 24
            });
        }

        /// <summary>
        /// Sends the input page's first value set to the middleware as a new or changed booking
        /// pair. On success it pops back and reloads, and on any failure it shows an error and
        /// re-enables the input page.
        /// </summary>
        private async void SendToProgress(MyTimeBookingInputPage page)
        {
            // Set only for non-200 statuses. Other exceptions show an error message with empty
            // text.
            string errorMessage = "";
            try
            {
                //works because InputPanel drives us
                TimesOfDayBookingsModel tempDataObject = JsonConvert.DeserializeObject<TimesOfDayBookingsModel>(page.ValuesAsJArray[0].ToString());
                // The first element of ValuesAsJArray is turned into the request data through its
                // JSON text.
                string session = SessionHandling.Instance.LoggedOnUser.UserSession;
                var (responseModel, responseStatus) = await MiddlewareRequest.PostToMiddleware<TimeCreateResponseModel>("time/TimeBookingPair",
                    new TimeCreateRequestModel
                    {
                        Session = session,
                        Data = tempDataObject
                    },
                    true);

                // An HTTP 200 can still carry an "error" status. In that case the page stays open
                // with the server's message and its controls are re-enabled.
                if (responseStatus == HttpStatusCode.OK)
                {
                    if ("error" == responseModel.Status)
                    {
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(page, new Message()
                        {
                            Title = "Fehler",
                            TitleId = 25,
                            Text = responseModel.Message,
                            ConfirmText = "OK",
                            ConfirmTextId = 24
                        });
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            page.ContinueIsEnabled = true;
                            page.InputPanelIsEnabled = true;
                        });
                    }
                    else
                    {
                        // The refresh runs only when this page sits in a NavigationPage. The
                        // reload then restarts the timer and fetches the selected day again.
                        if (Parent is NavigationPage navigationPage)
                        {
                            Device.BeginInvokeOnMainThread(async () => await navigationPage.PopAsync());
                            appointmentList = new ObservableCollection<Appointment>();
                            ClearItemsFromCalendarPage();
                            StartTimerForMonthCall();
                            GetBookingsOfDay(MyTimesCalendar.SelectedDate.Value);
                        }
                    }
                }
                else
                {
                    // The server message is kept before throwing, so the catch block can show it
                    // as the error text.
                    errorMessage = responseModel.Message ?? "";
                    throw new Exception(string.Format("Failed middleware post request {0} [{1}]", "time/TimeBookingPair", responseStatus));
                }
            }
            catch (Exception ex)
            {
                // The message is shown on the input page, not this page, and the input page's
                // controls are re-enabled so the user can retry.
                Logger.Error(ex);
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(page, new Message()
                {
                    Title = "Fehler",
                    TitleId = 25,
                    Text = errorMessage,
                    ConfirmText = "OK",
                    ConfirmTextId = 24
                });
                Device.BeginInvokeOnMainThread(() =>
                {
                    page.ContinueIsEnabled = true;
                    page.InputPanelIsEnabled = true;
                });
            }
        }

        /// <summary>
        /// Applies the new view mode to the calendar. Going from year view back to month view loads
        /// the displayed month at once, without the timer delay.
        /// </summary>
        private void MyTimesCalendarViewChanged(object sender, Telerik.XamarinForms.Common.ValueChangedEventArgs<CalendarViewMode> e)
        {
            MyTimesCalendar.ViewMode = e.NewValue;
            // Other view changes load nothing here. Month changes within month view go through
            // DisplayDateChanged and the timer.
            if (e.PreviousValue == CalendarViewMode.Year && e.NewValue == CalendarViewMode.Month)
            {
                GetInformationOfDisplayedMonth();
            }
        }
    }
}
