/*
 * Drives the activity-recording tile on a board page. FetchLastBooking asks the middleware for the
 * latest booking and picks a state object, whose Enter receives this controller. Taps go through
 * StartStop to the current state, and input pages call SendStart, SendStop or SendKstw. Those post
 * a terminal booking through SendTerminalBookingToProgress and, on success, store the reply in
 * LastBooking, pop the input page and switch State. Middleware Error texts and failed requests end
 * in MiddlewareResponseError or MiddlewareConnectionProblem, which disable the feature and show a
 * message. The view properties must be assigned before any of these run, because UI work is queued
 * with Device.BeginInvokeOnMainThread.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Globalization;
using Flurl.Http;
using Xamarin.Forms;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.SessionManagement.Models;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using StaffApp.Models;
using StaffApp.Models.ActivityRecording;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StaffApp.UIElements;

using StaffApp.TimeBooking.Controller;
using StaffApp.TimeBooking.Model;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;

namespace StaffApp.ActivityRecording
{
    public class ActivityRecordingController
    {
        /// <summary>
        /// Backing field for State; it stays null until the first state is assigned.
        /// </summary>
        private IActivityRecordingState state;

        public Page BoardDetailPage { get; set; }
        public StackLayout ActivityRecordingStack { get; set; }
        public Label ActivityRecordingTitle { get; set; }
        public Label ActivityRecordingSubTitle { get; set; }
        public Image ActivityRecordingImage { get; set; }
        public TimeBookingController TimeBookingController { get; set; }

        /// <summary>
        /// Starts as an empty model, so reads of TimeFrom and similar members before the first
        /// successful fetch do not hit a null reference.
        /// </summary>
        public ActivityRecordingLastBookingResponseModel LastBooking = new ActivityRecordingLastBookingResponseModel();

        public IActivityRecordingState State
        {
            get => state;
            // Assigning null or the same instance is ignored. Every caller assigns a new instance,
            // so Enter runs on each such assignment. Enter is called after the field is updated,
            // so the state sees itself as current.
            set
            {
                if (state != value && value != null)
                {
                    state = value;
                    state.Enter(this);
                }
            }
        }
        /// <summary>
        /// Precondition: State must have been set, normally by FetchLastBooking, or this
        /// dereferences a null state.
        /// </summary>
        public void StartStop() => State.StartStop(this);

        /// <summary>
        /// All four view properties must be set first. The tile is made visible together with the
        /// new texts.
        /// </summary>
        public void SetBoardControl(string title, string subTitle, string icon)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ActivityRecordingTitle.Text = title;
                ActivityRecordingSubTitle.Text = subTitle;
                ActivityRecordingImage.Source = icon;
                ActivityRecordingStack.IsVisible = true;
            });
        }
        public void SetBoardControlVisible(bool visible)
            => Device.BeginInvokeOnMainThread(() => ActivityRecordingStack.IsVisible = visible);

        /// <summary>
        /// The navigation task is started but not awaited, so the caller continues before the push
        /// completes.
        /// </summary>
        public void OpenPage(Page page) => BoardDetailPage.Navigation.PushAsync(page);

        /// <summary>
        /// Users without the activity_recording module right, or with no session, go straight to
        /// the disabled state and no request is sent.
        /// </summary>
        public async Task FetchLastBooking()
        {
            if (SessionHandling.Instance?.LoggedOnUser != null &&
                SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(User.Rights.activity_recording))
            {
                try
                {
                    var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<ActivityRecordingLastBookingResponseModel>(
                        $"activityRecording/lastBooking", new UriParameter() { Session = SessionHandling.Instance.LoggedOnUser.UserSession }
                    );
                    // Any status other than 200 is turned into an exception below, so it reaches
                    // the same catch block as network failures.
                    if (responseStatus == System.Net.HttpStatusCode.OK)
                    {
                        // An HTTP 200 reply can still carry an Error text. That case disables the
                        // feature and shows the text instead of updating the tile.
                        if (!responseModel.Error.IsNullOrEmpty())
                        {
                            MiddlewareResponseError(BoardDetailPage, responseModel.Error);
                        }
                        else
                        {
                            // The stored booking, the tile visibility and the new state are all
                            // applied in one main-thread step.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                LastBooking = responseModel;
                                SetBoardControlVisible(true);
                                bool timeFromEmpty = responseModel.TimeFrom.IsNullOrEmpty();
                                bool timeToEmpty = responseModel.TimeTo.IsNullOrEmpty();
                                bool stopPossible = responseModel.StopPossible;
                                // Started is chosen only when there is a start time, no end time
                                // and stopping is allowed. Example: TimeFrom "08:00", TimeTo "",
                                // StopPossible true gives Started. The same booking with TimeTo
                                // "12:00" gives Stopped.
                                State = !timeFromEmpty && timeToEmpty && stopPossible ?
                                    (IActivityRecordingState) new ActivityRecordingStarted() :
                                    (IActivityRecordingState) new ActivityRecordingStopped();
                            });
                        }
                    }
                    else
                    {
                        // The message begins with "Failed middleware", which
                        // MiddlewareConnectionProblem matches to show its generic connection text.
                        throw new Exception($"Failed middleware request {"activityRecording/lastBooking"}[{responseStatus}]");
                    }
                }
                catch (Exception err)
                {
                    Logger.Error(err);
                    MiddlewareConnectionProblem(BoardDetailPage, err);
                }
            }
            else
            {
                State = new ActivityRecordingFeatureDisabled();
            }
        }
        /// <summary>
        /// Declared async void, so callers cannot await it. The result arrives only through
        /// restSuccessAction, and failures are reported through messages on the given page.
        /// </summary>
        public async void FetchActivityRecordingFieldList(Page page, Action<ActivityRecordingFieldsResponseModel> restSuccessAction)
        {
            try
            {
                var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<ActivityRecordingFieldsResponseModel>(
                        $"activityRecording/fieldlistofTimeActivityRecording",
                        new UriParameter() { Session = SessionHandling.Instance.LoggedOnUser.UserSession },
                        true
                    );
                if (responseStatus == System.Net.HttpStatusCode.OK)
                {
                    if (!responseModel.Error.IsNullOrEmpty())
                    {
                        MiddlewareResponseError(page, responseModel.Error);
                    }
                    else
                    {
                        // The callback runs only for a 200 reply with an empty Error; a null
                        // callback is skipped.
                        restSuccessAction?.Invoke(responseModel);
                    }
                }
                else
                {
                    throw new Exception($"Failed middleware request {"activityRecording/fieldlistofTimeActivityRecording"}[{responseStatus}]");
                }
            }
            catch (Exception err)
            {
                Logger.Error(err);
                MiddlewareConnectionProblem(page, err);
            }
        }

        /// <summary>
        /// Returns false and leaves json untouched when the page's list check fails. In that case
        /// the page's buttons and input panel are re-enabled so the user can correct the input.
        /// </summary>
        private bool ValidateAndAddInputValues(
            InputPage activityRecordingInputPage,
            List<DisplayfieldModel> values,
            JObject json)
        {
            if (!activityRecordingInputPage.CheckShownLists())
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    activityRecordingInputPage.Aux1IsEnabled = true;
                    activityRecordingInputPage.ContinueIsEnabled = true;
                    activityRecordingInputPage.InputPanelIsEnabled = true;
                });
                return false;
            }
            foreach (var value in values)
            {
                var fullname = value.Name;
                var selectedValue = value.Value;
                // Each field's Name becomes a JSON key. JObject.Add throws if the key already
                // exists, so a field named "aktion" or "art", or two fields with the same Name,
                // would raise an exception here.
                json.Add(fullname, selectedValue);
            }
            return true;
        }

        /// <summary>
        /// Posts a start booking built from the page's field values. On success it may also trigger
        /// an arrive booking in the time-booking controller.
        /// </summary>
        public void SendStart(InputPage activityRecordingInputPage)
        {
            var json = new JObject { { "aktion", "K" }, { "art", "LE" } };
            var values = activityRecordingInputPage.Values;

            if (!ValidateAndAddInputValues(activityRecordingInputPage, values, json))
                return;

            // The assembled keys are turned into a TerminalBookingData by Json.NET; with default
            // settings, keys without a matching member are dropped.
            var jsonData = JsonConvert.DeserializeObject<TerminalBookingData>(json.ToString());
            var requestModel = new TerminalBookingRequestModel
            {
                Session = SessionHandling.Instance?.LoggedOnUser?.UserSession,
                Data = jsonData
            };

            SendTerminalBookingToProgress(requestModel, (res) =>
            {
                // On an error status, the message is shown and the page controls are re-enabled;
                // State is left unchanged.
                if (res.Status == "error")
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(activityRecordingInputPage, new Message
                        {
                            Title = "Fehler",
                            TitleId = 25,
                            Text = res.Message,
                            ConfirmText = "OK",
                            ConfirmTextId = 24,
                        });
                        activityRecordingInputPage.Aux1IsEnabled = true;
                        activityRecordingInputPage.ContinueIsEnabled = true;
                        activityRecordingInputPage.InputPanelIsEnabled = true;
                    });
                }
                else
                {
                    LastBooking = res;

                    // An arrive booking is made only when the user has time rights, the last time
                    // booking was not an arrive and no GPS is required. In that case the page is
                    // popped after the info message is confirmed, not immediately.
                    if (TimeBookingController.HasTimeRights)
                    {
                        if (!TimeBookingController.LastBooking.arrive && !TimeBookingController.RequiresGPS)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(activityRecordingInputPage, new Message
                                {
                                    Title = "Information",
                                    TitleId = 349,
                                    Text = "Es wird für Sie eine Kommen-Buchung durchgeführt!",
                                    TextId = 351,
                                    ConfirmText = "OK",
                                    ConfirmTextId = 24,
                                }, () => TryPopActivityRecordingPage(activityRecordingInputPage))
                            );

                            // TimeFrom must be in a TimeSpan format, or TimeSpan.Parse throws.
                            // Example: "08:30" becomes 08:30:00, which is used as the arrive time.
                            var booking = new TimeBookingResult(
                                TimeSpan.Parse(LastBooking.TimeFrom), null
                            );
                            TimeBookingController.ArriveBooking(booking);
                        }
                        else
                        {
                            TryPopActivityRecordingPage(activityRecordingInputPage);
                        }
                    }
                    else
                    {
                        TryPopActivityRecordingPage(activityRecordingInputPage);
                    }

                    // The state becomes Started on every non-error reply, whichever pop or arrive
                    // path ran above.
                    State = new ActivityRecordingStarted();
                }
            }, activityRecordingInputPage);
        }
        /// <summary>
        /// Pops only when the page sits directly in a NavigationPage; any other parent leaves the
        /// page open.
        /// </summary>
        private void TryPopActivityRecordingPage(InputPage activityRecordingInputPage)
        {
            var parent = activityRecordingInputPage.Parent;
            switch (parent)
            {
                case NavigationPage navigationPage:
                    {
                        Device.BeginInvokeOnMainThread(async () => await navigationPage.PopAsync());
                        break;
                    }
            }
        }

        /// <summary>
        /// Sends a fixed stop booking with no page input. Passing a null page refreshes the tile
        /// from the server instead of popping a page.
        /// </summary>
        public void SendStop(SimpleInputPage activityRecordingInputPage)
        {
            var requestModel = new TerminalBookingRequestModel
            {
                Session = SessionHandling.Instance?.LoggedOnUser?.UserSession,
                Data = new TerminalBookingData
                {
                    Action = "G",
                    Kind = "LE",
                }
            };
            SendTerminalBookingToProgress(requestModel, async (response) =>
            {
                // An error status shows the message and returns without changing State or
                // LastBooking.
                if (response.Status == "error")
                {
                    Device.BeginInvokeOnMainThread(() =>
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(activityRecordingInputPage, new Message
                        {
                            Title = "Fehler",
                            TitleId = 25,
                            Text = response.Message,
                            ConfirmText = "OK",
                            ConfirmTextId = 24,
                        })
                    );
                   return;
                }
                // A non-empty XhrError shows ErrorMessage and then logs the user out.
                if (!response.XhrError.IsNullOrEmpty())
                {
                    Device.BeginInvokeOnMainThread(() =>
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(activityRecordingInputPage, new Message
                        {
                            Title = "Fehler",
                            TitleId = 25,
                            Text = response.ErrorMessage,
                            ConfirmText = "OK",
                            ConfirmTextId = 24,
                        })
                    );
                    SessionHandling.Instance.LogOutAndReturnToLogin(true);
                    return;
                }

                // With no page, FetchLastBooking picks the state from the server's latest booking
                // instead of forcing Stopped.
                if (activityRecordingInputPage == null)
                {
                    await FetchLastBooking();
                    return;
                }
                else
                {
                    LastBooking = response;

                    var parent = activityRecordingInputPage.Parent;
                    switch (parent)
                    {
                        case NavigationPage navigationPage:
                            {
                                Device.BeginInvokeOnMainThread(async () => await navigationPage.PopAsync());
                                break;
                            }
                    }

                    // Only reached when a page was given; the reply is stored and the tile is
                    // switched to Stopped.
                    State = new ActivityRecordingStopped();
                }
            }, activityRecordingInputPage);
        }

        /// <summary>
        /// Same flow as SendStart, but with the "KSTW" action and no arrive booking. A successful
        /// reply leaves the tile in Started.
        /// </summary>
        public void SendKstw(InputPage activityRecordingInputPage)
        {
            var json = new JObject { { "aktion", "KSTW" }, { "art", "LE" } };
            var values = activityRecordingInputPage.Values;

            if (!ValidateAndAddInputValues(activityRecordingInputPage, values, json))
                return;

            var jsonData = JsonConvert.DeserializeObject<TerminalBookingData>(json.ToString());
            var requestModel = new TerminalBookingRequestModel
            {
                Session = SessionHandling.Instance?.LoggedOnUser?.UserSession,
                Data = jsonData
            };

            SendTerminalBookingToProgress(requestModel, (response) =>
            {
                // On error the page controls are re-enabled so the user can try again.
                if (response.Status == "error")
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(activityRecordingInputPage, new Message
                        {
                            Title = "Fehler",
                            TitleId = 25,
                            Text = response.Message,
                            ConfirmText = "OK",
                            ConfirmTextId = 24,
                        });
                        activityRecordingInputPage.ContinueIsEnabled = true;
                        activityRecordingInputPage.Aux1IsEnabled = true;
                        activityRecordingInputPage.InputPanelIsEnabled = true;
                    });
                    return;
                }

                LastBooking = response;
                var parent = activityRecordingInputPage.Parent;
                switch (parent)
                {
                    case NavigationPage navigationPage:
                        {
                            Device.BeginInvokeOnMainThread(async () => await navigationPage.PopAsync());
                            break;
                        }
                }

                State = new ActivityRecordingStarted();
            }, activityRecordingInputPage);
        }
        /// <summary>
        /// Switches to the disabled state, which hides the tile, and then queues the server's error
        /// text as a message on the given page.
        /// </summary>
        public void MiddlewareResponseError(Page page, string err)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                State = new ActivityRecordingFeatureDisabled();
                Device.BeginInvokeOnMainThread(() =>
                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(page, new Message
                    {
                        Title = "Fehler",
                        TitleId = 25,
                        Text = err,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    })
                );
            });
        }
        /// <summary>
        /// Disables the feature, logs the exception and picks a message. The logout callback is set
        /// only for an XHRErrorException whose ErrorCode differs from xhrErrorJsonOrBackend, and it
        /// runs when that message is confirmed.
        /// </summary>
        public void MiddlewareConnectionProblem(Page page, Exception ex)
        {
            State = new ActivityRecordingFeatureDisabled();
            Logger.Error(ex);
            Action callback = null;

            if (ex is XHRErrorException e && e.ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
            {
                callback = () => SessionHandling.Instance.LogOutAndReturnToLogin(true);
            }

            // The generic text (TextId 32) is used for FlurlHttpException and for messages
            // starting with "Failed Middleware", ignoring case. Example: a 500 reply from
            // lastBooking throws "Failed middleware request
            // activityRecording/lastBooking[InternalServerError]", which matches and gets the
            // generic text. Any other exception shows its own Message.
            var msg = (!ex.Message.StartsWith("Failed Middleware", true, CultureInfo.InvariantCulture) && !((ex as FlurlHttpException) != null))
                ? new Message
                {
                    Title = "Verbindungsfehler",
                    TitleId = 31,
                    Text = ex.Message,
                    ConfirmText = "OK",
                    ConfirmTextId = 24
                }
                : new Message
                {
                    Title = "Verbindungsfehler",
                    TitleId = 31,
                    Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
                    TextId = 32,
                    ConfirmText = "OK",
                    ConfirmTextId = 24
                };

            Device.BeginInvokeOnMainThread(() => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(page, msg, callback));
        }

        /// <summary>
        /// async void helper shared by the three booking sends. It calls successAction only on HTTP
        /// 200; every other outcome goes to MiddlewareConnectionProblem on the given page.
        /// </summary>
        private async void SendTerminalBookingToProgress(TerminalBookingRequestModel requestModel, Action<ActivityRecordingLastBookingResponseModel> successAction, Page page)
        {
            try
            {
                var (responseModel, responseStatus) = await MiddlewareRequest.PostToMiddleware<ActivityRecordingLastBookingResponseModel>(
                    $"activityRecording/terminalBooking", requestModel, true
                );
                // A 200 reply is passed on as is; checking its Status or XhrError is left to the
                // success action.
                if (responseStatus == System.Net.HttpStatusCode.OK)
                {
                    successAction?.Invoke(responseModel);
                }
                else
                {
                    throw new Exception($"Failed middleware post request {"activityRecording/terminalBooking"}[{responseStatus}]");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                MiddlewareConnectionProblem(page, e);
            }
        }
    }
}
