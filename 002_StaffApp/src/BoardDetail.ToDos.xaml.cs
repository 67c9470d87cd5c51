using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.SessionManagement.Models;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using StaffApp.DataObjects;
using StaffApp.Models;
using StaffApp.Models.PaySlip;
using StaffApp.Models.Refund;
using StaffApp.Models.Time;
using StaffApp.Payslip;
using StaffApp.TimeBooking.Controller;
using StaffApp.TimeBooking.View;
using StaffApp.UIElements;
using StaffApp.ToDo;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp
{
    public partial class BoardDetail : RefreshingPage
    {
        private void OnTimeAttestInformationReceived(TimeAttestPeriodInformationResponseModel response)
        {
            try
            {
                // At least one button must be both enabled and marked "show", and Zng must be
                // true. For example, Zng true, TimeAttestButtonDisabled true,
                // ForwardButtonDisabled false and ForwardShowButton "show" passes. The "show"
                // comparison is an exact, case-sensitive string match.
                if (response.Zng && (
                        (!response.TimeAttestButtonDisabled && "show" == response.TimeAttestShowButton) ||
                        (!response.ForwardButtonDisabled && "show" == response.ForwardShowButton)
                    ))
                {
                    // Title falls back in order: the rebooking title, then the time-attest title,
                    // then the localized PayslipForNoMonth text. Subtitle uses the rebooking
                    // description when it is non-empty, else the time-attest description, which
                    // may itself be empty.
                    TimeAttest timeAttestEntry = new TimeAttest
                    {
                        Title = response.ButtonTitleRebookingApproval.IsNullOrEmpty()
                            ? response.ButtonTitleTimeattestApproval.IsNullOrEmpty()
                                ? Language.GetTextById(MsgId.PayslipForNoMonth)
                                : response.ButtonTitleTimeattestApproval
                            : response.ButtonTitleRebookingApproval,

                        Subtitle = response.ButtonDescriptionRebookingApproval.IsNullOrEmpty()
                            ? response.ButtonDescriptionTimeattestApproval
                            : response.ButtonDescriptionRebookingApproval,

                        Month = response.Month,
                        Year = response.Year,
                        TransferEnabled = response.Transfer,
                        ImageSource = "time.png",
                    };

                    // The provider is created once and reused for later responses, so it keeps the
                    // layout, overlay and Parent references it was given here. Because it is built
                    // in the same block that adds the entry, it exists before any TimeAttest item
                    // can be tapped in OnItemSelected. Its extra "Forward" action runs
                    // ConfirmForwardingOfTimeAttestForMonth.
                    if (timeAttestRequestProvider == null)
                    {
                        timeAttestRequestProvider = new DocumentProvider
                        {
                            Url = "documents/TimeAttestRequestFile",
                            Title = Language.GetTextById(MsgId.TimeAttestDoc),
                            Main = absoluteLayout,
                            ErrorAction = DefaultExceptionHandler,
                            Overlay = mainOverlay,
                            Parent = Parent,
                            DisplayingPage = this,
                            AdditionalAction = ConfirmForwardingOfTimeAttestForMonth,
                            AdditionalActionText = "Forward",
                            AdditionalActionImage = "send_white.png"
                        };
                    }

                    ToDoManager.AddOrUpdateTimeAttestEntry(timeAttestEntry);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                DefaultExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Used instead of opening the document when the tapped TimeAttest has TransferEnabled set
        /// to true. It is queued on the main thread because it shows UI, and nothing appears if
        /// another message is already visible.
        /// </summary>
        private void TimeAttestForMonthForwardEnabled()
        {
            Device.BeginInvokeOnMainThread(() =>
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message
                {
                    Title = "Hinweis",
                    TitleId = MsgId.Information,
                    Text = "Da Umbuchungen in der App nicht verfügbar sind, muss der Zeitnachweis in NORTAFEN Web weitergeleitet werden",
                    TextId = MsgId.TimeAttestationDocumentCannotBeOpened,
                    ConfirmText = "OK",
                    ConfirmTextId = MsgId.Ok
                }));
        }

        /// <summary>
        /// Has the shape DocumentProvider expects for AdditionalAction: page is the page showing
        /// the forward button, and Callback runs after a successful forward.
        /// </summary>
        private void ConfirmForwardingOfTimeAttestForMonth(Action Callback, ContentPage page)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // To ensure the toolbaritems are empty while the dialog is being shown
                List<ToolbarItem> rememberItems = new List<ToolbarItem>(page?.ToolbarItems);
                page?.ToolbarItems?.Clear();

                // The alert is shown by this board page, not by page. It returns true only when
                // the Ok button is chosen; Cancel skips the forward and goes straight to restoring
                // the toolbar.
                bool isOK = await DisplayAlert(
                    Language.GetTextById(MsgId.ForwardTimeAttestationHeader),
                    Language.GetTextById(MsgId.ForwardTimeAttestationQuestion),
                    Language.GetTextById(MsgId.Ok),
                    Language.GetTextById(MsgId.Cancel)
                );
                if (isOK)
                {
                    // Reflection lets any page type with a public IsLoading property show its
                    // loading state during the request; pages without that property are left
                    // unchanged.
                    if (page?.GetType().GetProperty("IsLoading") != null)
                    {
                        page?.GetType().GetProperty("IsLoading").SetValue(page, true);
                    }

                    // Awaited so IsLoading is reset only after the request and its message have
                    // been handled. ForwardTimeAttestForMonth catches its own exceptions, so the
                    // reset below still runs after a failed request.
                    await ForwardTimeAttestForMonth(Callback, page);

                    if (page?.GetType().GetProperty("IsLoading") != null)
                    {
                        page?.GetType().GetProperty("IsLoading").SetValue(page, false);
                    }

                }

                // Readd the toolbar items to the page.
                foreach (ToolbarItem item in rememberItems)
                {
                    // The saved items are re-added in their original order whether the user
                    // confirmed or cancelled.
                    page?.ToolbarItems.Add(item);
                }
            });
        }

        /// <summary>
        /// Posts the current session to the forward endpoint. On HTTP OK with Status "error", the
        /// server's message is shown on page. On OK otherwise, a success message is shown on this
        /// board, Callback runs and TimeAttest entries are removed. A non-OK status is thrown and
        /// ends in the catch, which logs it and shows a generic error on page.
        /// </summary>
        async Task ForwardTimeAttestForMonth(Action Callback, Page page)
        {
            try
            {
                string session = SessionHandling.Instance.LoggedOnUser.UserSession;
                var (responseModel, responseStatus) =
                    await
                        MiddlewareRequest.PostToMiddleware<TimeAttestForwardResponseModel>(
                            "time/ForwardTimeAttestForMonth",
                            new TimeAttestForwardRequestModel
                            {
                                Session = session
                            }, true);

                if (responseStatus == HttpStatusCode.OK)
                {
                    // The middleware can answer HTTP OK yet still report a failure in Status, so
                    // both levels are checked.
                    if (responseModel.Status == "error")
                    {
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(page, new Message
                        {
                            Title = "Fehler",
                            TitleId = MsgId.Error,
                            Text = responseModel.Message,
                            ConfirmText = "OK",
                            ConfirmTextId = MsgId.Ok
                        });
                    }
                    else
                    {
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message
                        {
                            Title = "Erfolgreich",
                            TitleId = MsgId.Success,
                            Text = "Zeitnachweis wurde erfolgreich weitergeleitet",
                            TextId = MsgId.TimeAttestHasBeenForwarded,
                            ConfirmText = "OK",
                            ConfirmTextId = MsgId.Ok
                        });
                        // Callback is optional; the ?. skips it when the document provider passed
                        // null.
                        Callback?.Invoke();

                        // Removes every TimeAttest in the list, not just one month's entry. The
                        // removal is queued on the main thread.
                        Device.BeginInvokeOnMainThread(() => ToDoManager.List.RemoveAll(i => i is TimeAttest));
                    }
                }
                else
                {
                    // Thrown so that a non-OK status is logged and reported by the same catch as
                    // transport exceptions.
                    throw new Exception(string.Format("Failed middleware post request {0} [{1}]",
                    "time/ForwardTimeAttestForMonth",
                    responseStatus));
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(page, new Message
                {
                    Title = "Fehler",
                    TitleId = MsgId.Error,
                    Text = "Fehler beim Weiterleiten",
                    TextId = MsgId.TimeAttestationCannotBeForwarded,
                    ConfirmText = "OK",
                    ConfirmTextId = MsgId.Ok
                });
            }
        }

        /// <summary>
        /// Starts with a placeholder StandardListElement and replaces it with a PaySlip only when
        /// both Month and Year are positive. Either way one entry is passed on, and exceptions go
        /// to the default handler.
        /// </summary>
        private void OnReceivedPayslip(LastPaySlipInfoResponseModel info)
        {
            try
            {
                StandardListElement paySlipEntry = new StandardListElement
                {
                    Title = Language.GetTextById(MsgId.PayslipForNoMonth),
                    ImageSource = "travel_receipt.png",
                };

                if (info.Month > 0 && info.Year > 0)
                {
                    // Month and Year are stored as strings, and Pwd as "yes" or "no", which
                    // OnItemSelected compares against "yes". The subtitle pads the month to two
                    // digits: Month 3 becomes "03", followed by "/" and the year.
                    paySlipEntry = new PaySlip
                    {
                        Title = Language.GetTextById(MsgId.GotoPayslipHistory),
                        Month = "" + info.Month,
                        Year = "" + info.Year,
                        Pwd = info.IsPasswordRequired
                                ? "yes"
                                : "no",
                        Subtitle = string.Format("{0,2:00}{1}{2}", info.Month, "/", info.Year),
                    };
                }
                else
                {
                    // Month or Year is zero or negative here; the placeholder entry is still added
                    // below.
                    Logger.Info("last payslip dates not correct");
                }
                ToDoManager.AddOrUpdateActualPayslipEntry(paySlipEntry);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                DefaultExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Without time rights the TimeStack is hidden and no booking is requested; otherwise the
        /// controller is asked for the last booking.
        /// </summary>
        public async Task LoadLastTimeBooking()
        {
            Logger.Info("LoadLastTimeBooking");
            if (TimeBookingController.HasTimeRights)
            {
                Logger.Info("LoadLastTimeBooking        call GetLastBooking");
                await TimeBookingController.GetLastBooking();
            }
            else
            {
                Logger.Info("LoadLastTimeBooking        no time rights");
                TimeStack.IsVisible = false;
            }
        }

        /// <summary>
        /// Runs whichever delegate SwapPrimaryTimeBookingAction last assigned; with no delegate
        /// set, the ?. makes the click do nothing.
        /// </summary>
        void TimeBookingPrimaryActionButtonClicked(object sender, EventArgs e)
        {
            PrimaryTimeBookingAction?.Invoke();
        }

        void TimeBookingSecondaryActionButtonClicked(object sender, EventArgs e)
        {
            SecondaryTimeBookingAction?.Invoke();
        }

        /// <summary>
        /// Keeps each button's label and delegate paired. When true, the primary button is Going
        /// and opens the leave overlay, while the secondary button is Arriving and opens the arrive
        /// overlay. When false, the two are swapped.
        /// </summary>
        void SwapPrimaryTimeBookingAction(bool PrimaryActionIsGoing)
        {
            if (PrimaryActionIsGoing)
            {
                TimeBookingPrimaryActionButton.Text = Language.GetTextById(MsgId.Going);
                TimeBookingSecondaryActionButton.Text = Language.GetTextById(MsgId.Arriving);
                PrimaryTimeBookingAction = () => TimeOverlayLeave.Open(this);
                SecondaryTimeBookingAction = () => TimeOverlayArrive.Open(this);
            }
            else
            {
                TimeBookingPrimaryActionButton.Text = Language.GetTextById(MsgId.Arriving);
                TimeBookingSecondaryActionButton.Text = Language.GetTextById(MsgId.Going);
                SecondaryTimeBookingAction = () => TimeOverlayLeave.Open(this);
                PrimaryTimeBookingAction = () => TimeOverlayArrive.Open(this);
            }
        }

        /// <summary>
        /// The type checks are separate ifs rather than an else chain, so every branch whose
        /// pattern matches runs. Clearing SelectedItem fires the event again with null, and null
        /// matches none of the patterns, so that second call does nothing.
        /// </summary>
        async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is Refund item)
            {
                // The index is remembered before the selection is cleared. Clearing lets the same
                // row be tapped again.
                lastSelectedListIndex = e.SelectedItemIndex;
                ((ListView)sender).SelectedItem = null;

                // A checked-out claim has its lock status fetched before opening. Claims that are
                // not checked out skip straight to pushing their page.
                if (item.IsCheckedOut)
                {
                    string middlewarePath = "expense/lockStatus";
                    var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<LockedStatusModel>(
                        middlewarePath,
                        new RefundUriParameterModel
                        {
                            Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                            BillNumber = item.RefundId
                        });

                    // A non-OK status is passed to the default exception handler and the claim is
                    // not opened.
                    if (!(responseStatus == HttpStatusCode.OK))
                    {
                        DefaultExceptionHandler(new Exception(string.Format("Failed middleware post request {0} [{1}]", middlewarePath, responseStatus)));
                        return;
                    }

                    // if the refundItem is deleted in Nortafen, the refundItem must be deleted in MobileApp
                    if (responseModel.Status == "error")
                    {
                        // The server message is shown as a toast. The delete path depends on
                        // RefundType: travel uses travel/DeleteTravel, all others use
                        // expense/DeleteExpense. The list is then refreshed and the page is not
                        // opened.
                        DependencyService.Get<IToast>().ShortAlert(responseModel.Message);
                        MiddlewareRequest.PostToMiddleware<IdResponseModel>(
                                      item.RefundType == RefundType.travel ? "travel/DeleteTravel" : "expense/DeleteExpense",
                                      new IdRequestBody
                                      {
                                          Session = SessionHandling.Instance?.LoggedOnUser?.UserSession,
                                          User = SessionHandling.Instance?.LoggedOnUser?.UserEMail,
                                          Id = item.RefundId,
                                          ReturnAsJson = true
                                      }, true);
                        Refresh();
                        return;
                    }
                    else if (!responseModel.IsLocked)
                    {
                        // Inserts RefundId as parameter 1 of the expense message. The travel
                        // branch below swaps in the travel message id and text.
                        Language.UpdateParameterForTranslation(MsgId.ExpenseReportHasBeenUnlocked, 1, item.RefundId);
                        string messageText = "Der Spesenbeleg " + item.RefundId + " wurde in NORTAFEN wieder entsperrt";
                        int messageId = MsgId.ExpenseReportHasBeenUnlocked;

                        if (item.RefundType == RefundType.travel)
                        {
                            Language.UpdateParameterForTranslation(MsgId.TravelReportHasBeenUnlocked, 1, item.RefundId);
                            messageText = "Die Reise " + item.RefundId + " wurde in NORTAFEN wieder entsperrt";
                            messageId = MsgId.TravelReportHasBeenUnlocked;
                        }
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message
                        {
                            Title = "Hinweis",
                            TitleId = MsgId.Information,
                            Text = messageText,
                            TextId = messageId,
                            ConfirmText = "OK",
                            ConfirmTextId = MsgId.Ok
                        });

                        // An unlocked claim is checked out again; CheckoutRefund pushes the page
                        // itself, so returning here prevents a second push below.
                        CheckoutRefund(item.RefundId, item.RefundType);
                        return;
                    }
                }

                // Reached for claims that are not checked out or are checked out and still locked.
                // OnPop is subscribed to Popped only when the page has a PoppedAction.
                if (Parent is NavigationPage navigationPage)
                {
                    DetailPage page = item.DisplayPage;
                    if (page.PoppedAction != null)
                    {
                        navigationPage.Popped += page.OnPop;
                    }

                    await navigationPage.PushAsync(page);
                }
                else
                {
                    throw new NotImplementedException("Currently only supports NavigationPage");
                }
            }

            if (e.SelectedItem is PaySlip paySlip)
            {
                lastSelectedListIndex = e.SelectedItemIndex;
                ((ListView)sender).SelectedItem = null;

                PaySlipHistoryParameterModel parameter = new PaySlipHistoryParameterModel
                {
                    Session = SessionHandling.Instance?.LoggedOnUser?.UserSession,
                    Year = paySlip.Year,
                    Month = paySlip.Month
                };

                // Only a payslip flagged "yes" prompts for a password. The prompt closure captures
                // parameter and passes the entered value only when the user confirms; Cancel loads
                // nothing.
                if ("yes" == paySlip.Pwd)
                {
                    PromptConfig pwdConfig = new PromptConfig
                    {
                        Message = " " + Language.GetTextById(MsgId.EnterPasswordHeader),
                        Placeholder = " " + Language.GetTextById(MsgId.Password),
                        InputType = InputType.Password,
                        IsCancellable = true,
                        CancelText = Language.GetTextById(MsgId.Cancel),
                        OkText = Language.GetTextById(MsgId.Continue),
                        OnAction = (result) =>
                        {
                            if (result.Ok)
                            {
                                paySlipProvider.LoadAndShowPayslip(parameter, result.Value);
                            }
                        }
                    };

                    UserDialogs.Instance.Prompt(pwdConfig);
                }
                else
                {
                    paySlipProvider.LoadAndShowPayslip(parameter);
                }
            }

            if (e.SelectedItem is TimeAttest timeAttest)
            {
                lastSelectedListIndex = e.SelectedItemIndex;
                // Here the selection reset is queued on the main thread rather than set directly.
                Device.BeginInvokeOnMainThread(() => ((ListView)sender).SelectedItem = null);

                // A null or false TransferEnabled opens the time attestation document for the
                // entry's month and year through the shared provider.
                if (timeAttest.TransferEnabled.HasValue && timeAttest.TransferEnabled.Value)
                {
                    TimeAttestForMonthForwardEnabled();
                }
                else
                {
                    TimeDocumentUriParameterModel di = new TimeDocumentUriParameterModel
                    {
                        Session = SessionHandling.Instance?.LoggedOnUser?.UserSession,
                        Month = timeAttest.Month,
                        Year = timeAttest.Year
                    };
                    timeAttestRequestProvider.LoadAndShowDocument(di);
                }
            }

            // These elements are checked out directly, without the lock-status query used for
            // Refund items.
            if (e.SelectedItem is RefundDisplayListElement element)
            {
                lastSelectedListIndex = e.SelectedItemIndex;
                CheckoutRefund(element.RefundId, element.RefundType);
            }
        }

        /// <summary>
        /// The optional parameters let this overload serve as an event handler or be called with no
        /// arguments. The to-do view is rebuilt on the main thread only after the refresh has
        /// finished.
        /// </summary>
        async void RefreshToDos(object sender = null, EventArgs e = null)
        {
            await RefreshToDos();

            Device.BeginInvokeOnMainThread(() => RecreateToDoView());
        }

        /// <summary>
        /// Refund items are loaded only for a logged-on user who has the travel right plus either
        /// RefundHistory or show_expense. Otherwise the refresh indicator is ended at once, so it
        /// does not stay spinning.
        /// </summary>
        async Task RefreshToDos()
        {
            // Add status bar to cart only if Refund module is allowed, and certain dependencies are set
            if (SessionHandling.Instance?.LoggedOnUser != null &&
                SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(User.Rights.travel) &&
                (SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(User.Rights.RefundHistory) ||
                SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(User.Rights.show_expense)))
            {
                await AddRefundItems();
            }
            else
            {
                Device.BeginInvokeOnMainThread(() => ToDoView.EndRefresh());
            }
        }

        /// <summary>
        /// Posts to expense/checkout for both refund types. A server "error" status shows the
        /// message and refreshes. Success finds and pushes the claim's page. A non-OK HTTP status
        /// shows a type-specific error and refreshes.
        /// </summary>
        protected async void CheckoutRefund(string id, RefundType type)
        {
            try
            {
                var (responseModel, responseStatus) = await MiddlewareRequest.PostToMiddleware<StatusResponse>(
                    "expense/checkout",
                    new RefundUriParameterModel
                    {
                        Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                        BillNumber = id
                    }, true);

                if (responseStatus == HttpStatusCode.OK)
                {
                    if ("error" == responseModel.Status)
                    {
                        // Error
                        Device.BeginInvokeOnMainThread(
                            () => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message
                            {
                                Title = "Fehler",
                                TitleId = MsgId.Error,
                                Text = responseModel.Message,
                                ConfirmText = "OK",
                                ConfirmTextId = MsgId.Ok
                            }));

                        // Refresh list, since source element could not be found
                        Refresh();
                    }
                    else
                    {
                        DetailPage page;
                        if (type == RefundType.expense)
                        {
                            // Reloads the whole list and looks the claim up by RefundId. If it is
                            // not found, page stays null and nothing is pushed.
                            List<Expense> expenseList = await LoadExpenseItems(null, null);
                            Expense expense = expenseList.Find(x => x.RefundId == id);
                            page = expense?.DisplayPage;
                        }
                        else
                        {
                            List<Travel> travelList = await LoadTravelItems(null, null);
                            Travel travel = travelList.Find(x => x.RefundId == id);
                            page = travel?.DisplayPage;
                        }

                        if (Parent is NavigationPage navigationPage && page != null)
                        {
                            // Unlike the push in OnItemSelected, OnPop is subscribed here whether
                            // or not PoppedAction is set.
                            navigationPage.Popped += page.OnPop;

                            await navigationPage.PushAsync(page);
                        }
                    }
                }
                else
                {
                    // Travel claims get the travel document text; every other type gets the
                    // expense report text.
                    var errorText = type == RefundType.travel
                        ? Language.GetTextById(MsgId.TravelDocumentCannotBeOpened)
                        : Language.GetTextById(MsgId.ExpenseReportDocumentCannotBeOpened);

                    // Error
                    Device.BeginInvokeOnMainThread(() => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message
                    {
                        Title = "Fehler",
                        TitleId = MsgId.Error,
                        Text = errorText,
                        ConfirmText = "OK",
                        ConfirmTextId = MsgId.Ok
                    }));

                    // Refresh list, since source element could not be found
                    Refresh();
                }
            }
            catch (Exception e)
            {
                // As an async void method, this catch is the only place its exceptions are
                // handled; callers cannot await or observe them.
                DefaultExceptionHandler(e);
            }
        }
    }
}
