/*
 * Holds the shared state and behaviour of an editable travel or expense claim: its accounting
 * fields, the field list and images of each expense bill, and the input pages that edit them.
 * Input pages are pushed onto a Xamarin.Forms navigation stack through
 * PushToStackWithRefreshOnPopAsync, which records the page in editedPage and hooks RefreshPage to
 * the Popped event so the page can refresh itself once the user has navigated away from it. Bill
 * data lives in three lists (field lists, image lists, pages) that are kept aligned by each bill
 * page's Index, and adding or removing a bill updates all three together. Deleting, unlocking,
 * removing a checked-out claim and uploading pictures are done as middleware POST requests that
 * throw on any status other than OK. Derived classes supply the claim type, the concrete pages,
 * validation, forwarding and saving through the abstract members.
 */
using Com.Sage.AllaRix.Reusable.BusinessObjects;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using StaffApp.Constants;
using StaffApp.Models;
using StaffApp.Models.Expense;
using StaffApp.Models.Refund;
using StaffApp.UIElements;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace StaffApp.DataObjects
{
    /// <summary>
    /// Base for a claim whose type, pages and save logic are given by a subclass; also a list
    /// element so it can be shown in page lists.
    /// </summary>
    public abstract class Refund : PageListElement
    {
        /// <summary>
        /// Accounting field list; set from the accounting page's Values when that page is created
        /// with data or when the user continues from it, and read by TryCreateAdditonalInfoEntry
        /// and RefreshAccounting.
        /// </summary>
        protected List<DisplayfieldModel> accountingData = null;
        protected TabbedPage tabbedPage = null;
        /// <summary>
        /// The page most recently pushed through PushToStackWithRefreshOnPopAsync; RefreshPage
        /// checks its type to decide which page to refresh after a pop.
        /// </summary>
        protected Page editedPage = null;
        public string RefundId { get; set; } = null;

        /// <summary>
        /// Image lists per bill; entry i belongs to the same bill as expenseBillsData[i] and
        /// expenseBills[i].
        /// </summary>
        protected readonly List<List<ExpensePictureItemEntryModel>> expenseBillsImages = new List<List<ExpensePictureItemEntryModel>>();
        protected readonly List<List<DisplayfieldModel>> expenseBillsData = new List<List<DisplayfieldModel>>();
        /// <summary>
        /// Bill input pages in bill order; a slot may hold null until ExpenseBillInputPage creates
        /// the page on demand.
        /// </summary>
        protected readonly List<ExpenseBillInputPage> expenseBills = new List<ExpenseBillInputPage>();
        /// <summary>
        /// Position of the bill being edited in the three bill lists, or -1 when a new bill is
        /// being entered.
        /// </summary>
        protected int selectedExpenseBillIndex = -1;
        /// <summary>
        /// Optional callback run after a bill is removed, before the data is saved.
        /// </summary>
        protected System.Action refreshAfterBillDeletion = null;
        public bool IsCheckedOut { get; set; } = false;

        public bool HaveImagesChanged { get;  set; } = false;
        public bool HasDataChanged { get; set; } = false;
      
        /// <summary>
        /// Marks a defective claim; it changes the delete dialog title and makes deletion end with
        /// an unlock request instead of the checked-out removal.
        /// </summary>
        protected bool isDefected = false;
        /// <summary>
        /// When true, ConfirmForward refuses to forward and shows the generic error message
        /// instead.
        /// </summary>
        protected bool isSaveInProgress = false;
        protected List<AutoTranslationButton> autoTranslationButtons = null;
        protected AccountingInputPage accountingInputPage = null;

        protected Refund()
        {
        }

        protected abstract string AccountingType { get; }

        public bool IsSubtitleLineVisible => !string.IsNullOrEmpty(Subtitle);

        public abstract RefundType RefundType { get; }

        protected abstract void RefreshAdditonalInfos();

        protected abstract void RefreshHeadingTexts();

        public abstract DetailPage DisplayPage { get; }
        /// <summary>
        /// Receives -1 for a new, unsaved bill, otherwise the bill's position in the bill lists.
        /// </summary>
        protected abstract ExpenseBillInputPage CreateExpenseBillPage(int index);

        /// <summary>
        /// Runs the forwarding check; ConfirmForward blocks on it after the user confirms.
        /// </summary>
        protected abstract Task CheckForProgress();

        protected abstract Task CheckInputs();

        protected abstract Task SendToProgress();

        public abstract Page InitialInputPage { get; }

        /// <summary>
        /// Persists the claim; called with the accounting page after the user continues from it and
        /// with the bill page after a bill is removed.
        /// </summary>
        public abstract void SaveData(Page page);

        /// <summary>
        /// Travel claims and expense claims are deleted through different middleware routes.
        /// </summary>
        private string DeletePath => RefundType == DataObjects.RefundType.travel ? "travel/DeleteTravel" : "expense/DeleteExpense";

        /// <summary>
        /// Popped handler: it refreshes editedPage only once the navigation stack's current page is
        /// no longer of editedPage's type, then unsubscribes itself, so popping a page stacked
        /// above the edited page of the same type leaves the handler in place. Bill and travel
        /// section pages refresh only with Index &gt;= 0, meaning they are already stored; the
        /// other page types refresh whenever ShouldRefresh is set. A sender that is not a
        /// NavigationPage, or an editedPage of none of the listed types, leaves everything
        /// unchanged.
        /// </summary>
        public void RefreshPage(object sender, EventArgs e)
        {
            NavigationPage senderAsNavigationPage = sender as NavigationPage;

            if (senderAsNavigationPage != null)
            {
                ExpenseBillInputPage ExpenseBill = editedPage as ExpenseBillInputPage;
                if (ExpenseBill != null && !(senderAsNavigationPage.CurrentPage is ExpenseBillInputPage))
                {
                    if (ExpenseBill.ShouldRefresh && (ExpenseBill.Index >= 0))
                    {
                        ExpenseBill.Refresh();
                    }

                    senderAsNavigationPage.Popped -= RefreshPage;
                }
                else
                {
                    TravelSectionInputPage TravelSection = editedPage as TravelSectionInputPage;
                    if (TravelSection != null && !(senderAsNavigationPage.CurrentPage is TravelSectionInputPage))
                    {
                        if (TravelSection.ShouldRefresh && (TravelSection.Index >= 0))
                        {
                            TravelSection.Refresh();
                        }

                        senderAsNavigationPage.Popped -= RefreshPage;
                    }
                    else
                    {
                        AccountingInputPage AccountingInputPage = editedPage as AccountingInputPage;
                        if (AccountingInputPage != null && !(senderAsNavigationPage.CurrentPage is AccountingInputPage))
                        {
                            if (AccountingInputPage.ShouldRefresh)
                            {
                                AccountingInputPage.Refresh();
                            }

                            senderAsNavigationPage.Popped -= RefreshPage;
                        }
                        else
                        {
                            RetrenchmentInputPage RetrenchmentInputPage = editedPage as RetrenchmentInputPage;
                            if (RetrenchmentInputPage != null && !(senderAsNavigationPage.CurrentPage is RetrenchmentInputPage))
                            {
                                if (RetrenchmentInputPage.ShouldRefresh)
                                {
                                    RetrenchmentInputPage.Refresh();
                                }

                                senderAsNavigationPage.Popped -= RefreshPage;
                            }
                            else
                            {
                                DrivetimeInputPage DrivetimeInputPage = editedPage as DrivetimeInputPage;

                                if (DrivetimeInputPage != null && !(senderAsNavigationPage.CurrentPage is DrivetimeInputPage))
                                {
                                    if (DrivetimeInputPage.ShouldRefresh)
                                    {
                                        DrivetimeInputPage.Refresh();
                                    }

                                    senderAsNavigationPage.Popped -= RefreshPage;
                                }
                                else
                                {
                                    KmBookInputPage KmBookInputPage = editedPage as KmBookInputPage;
                                    if (KmBookInputPage != null && !(senderAsNavigationPage.CurrentPage is KmBookInputPage))
                                    {
                                        if (KmBookInputPage.ShouldRefresh)
                                        {
                                            KmBookInputPage.Refresh();
                                        }

                                        senderAsNavigationPage.Popped -= RefreshPage;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first timestamp found in the list, or 0 when no entry carries one;
        /// WriteIntoBillsData adds such an entry to each new bill.
        /// </summary>
        protected long GetTimeStamp(List<DisplayfieldModel> dataItems)
        {
            DisplayfieldModel displayfieldModel = dataItems.FirstOrDefault(x => x.TimeStamp.HasValue);
            if (displayfieldModel != null)
            {
                return displayfieldModel.TimeStamp.Value;
            }

            return 0;
        }

        /// <summary>
        /// Prefers the human-readable DisplayValue and falls back to the raw Value; returns null
        /// when no field has the name. Calls with two arguments resolve to this overload rather
        /// than the static one, since C# prefers a candidate that needs no omitted optional
        /// parameter.
        /// </summary>
        protected string GetDisplayedValue(List<DisplayfieldModel> dataItems, string tokenName)
        {
            DisplayfieldModel displayfieldModel = dataItems.FirstOrDefault(x => x.Name == tokenName);

            if (displayfieldModel == null)
            {
                return null;
            }

            if (displayfieldModel.DisplayValue != null && !displayfieldModel.DisplayValue.IsNullOrEmpty())
            {
                return displayfieldModel.DisplayValue;
            }

            return displayfieldModel.Value;
        }

        /// <summary>
        /// Raw Value of the first field with the name, or null when the field is missing.
        /// </summary>
        protected string GetValue(List<DisplayfieldModel> dataItems, string tokenName)
        {
            DisplayfieldModel displayfieldModel = dataItems.FirstOrDefault(x => x.Name == tokenName);

            return displayfieldModel?.Value;
        }

        /// <summary>
        /// The page is pushed first, then recorded as editedPage and the handler attached, so
        /// RefreshPage knows which page to check on the next pop. Each call attaches one more
        /// handler, and RefreshPage detaches one each time it handles a matching pop.
        /// </summary>
        protected async Task PushToStackWithRefreshOnPopAsync(Page inputPage, NavigationPage navigationPage)
        {
            await navigationPage.PushAsync(inputPage);

            editedPage = inputPage;

            navigationPage.Popped += RefreshPage;
        }

        /// <summary>
        /// Builds a label/value pair for the claim summary from accountingData, which must not be
        /// null here. It returns false with a null element when the field is missing or both its
        /// DisplayValue and Value are empty; otherwise the label gets a trailing colon, e.g.
        /// LabelText "Cost centre" with Value "4711" gives "Cost centre:" / "4711".
        /// </summary>
        protected bool TryCreateAdditonalInfoEntry(string infoName, out AdditonalInfo infoElement)
        {
            var result = false;
            infoElement = null;

            var entry = accountingData.FirstOrDefault(x => string.Equals(x.Name, infoName));

            if (entry == null)
            {
                return result;
            }
            else
            {
                string value = entry.DisplayValue;
                if (string.IsNullOrEmpty(entry.DisplayValue))
                {
                    value = entry.Value;
                }

                if (!string.IsNullOrEmpty(value))
                {
                    infoElement = new AdditonalInfo
                    {
                        Label = entry.LabelText + ":",
                        Value = value
                    };
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Resets the translation button list to empty; subclasses override to fill it.
        /// </summary>
        protected virtual void RefreshButtonList() => autoTranslationButtons = new List<AutoTranslationButton>();

        /// <summary>
        /// Same DisplayValue-then-Value fallback as the instance overload, with an optional type
        /// filter passed to FindModel.
        /// </summary>
        public static string GetDisplayedValue(List<DisplayfieldModel> array, string fieldName, Type fieldType = null)
        {
            var fieldModel = FindModel(array, fieldName, fieldType);
            var displayValue = fieldModel?.DisplayValue;

            return !string.IsNullOrEmpty(displayValue) ? displayValue : fieldModel?.Value;
        }

        public static string GetValue(List<DisplayfieldModel> array, string fieldName, Type fieldType = null)
        {
            var fieldModel = FindModel(array, fieldName, fieldType);

            return fieldModel?.Value;
        }

        /// <summary>
        /// Without fieldType, matches by name only. With fieldType, the field's Type string must
        /// also equal fieldType.ToString(), which is the full type name such as "System.String".
        /// The first match wins, and the result is null when nothing matches.
        /// </summary>
        public static DisplayfieldModel FindModel(List<DisplayfieldModel> array, string fieldName, Type fieldType = null)
        {
            if (fieldType == null)
            {
                return array.FirstOrDefault(x => string.Equals(x.Name, fieldName));
            }

            return array.FirstOrDefault(x => string.Equals(x.Name, fieldName) && string.Equals(x.Type, fieldType.ToString()));
        }

        /// <summary>
        /// The summary texts are rebuilt only when accounting data is present; with null or empty
        /// data the current texts stay as they are.
        /// </summary>
        protected virtual void RefreshAccounting()
        {
            if (accountingData != null && accountingData.Count > 0)
            {
                RefreshHeadingTexts();
                RefreshAdditonalInfos();
            }
        }

        /// <summary>
        /// Looks for "conversionRate" and then for "kursumr"; when neither exists, the rate is 1.0,
        /// meaning no conversion.
        /// </summary>
        protected double FindConversionRate(List<DisplayfieldModel> displayfieldModels)
        {
            var rateSpec = FindModel(displayfieldModels, "conversionRate");
            if (rateSpec == null)
            {
                rateSpec = FindModel(displayfieldModels, "kursumr");
            }

            return (rateSpec != null) ? ExtractRate(rateSpec.Value) : 1.0;
        }

        /// <summary>
        /// Dots are turned into commas and the text is parsed with German number rules, so "1.25"
        /// and "1,25" both give 1.25. Null text, text that does not parse, or a rate of exactly 0
        /// all give 1.0, so a caller that multiplies or divides by the result never gets 0.
        /// </summary>
        public static double ExtractRate(string rateAsString)
        {
            if (rateAsString != null && double.TryParse(rateAsString.Replace(".", ","), NumberStyles.Any, CultureInfo.CreateSpecificCulture("de-DE"), out var rateAsDouble) && rateAsDouble != 0.0)
            {
                return rateAsDouble;
            }

            return 1.0;
        }

        /// <summary>
        /// Asks for confirmation on the main thread and shows the page as busy while the dialog is
        /// open. After OK, the forwarding check runs synchronously. A save in progress, or any
        /// exception from CheckForProgress, is logged and shown as a generic error message. The
        /// busy state is cleared in finally, or at once on cancel. Nothing happens when displayPage
        /// is null.
        /// </summary>
        protected void ConfirmForward(string confirmationMessage, RefundDisplayPage displayPage)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (displayPage != null)
                {
                    displayPage.IsWorking = true;

                    bool isOK = await displayPage.DisplayAlert(Language.GetTextById(57, "Weiterleiten"), confirmationMessage, Language.GetTextById(24, "OK"), Language.GetTextById(48, "Abbrechen"));

                    if (isOK)
                    {
                        TaskCallExtensions.ExecuteSync(() =>
                        {
                            try
                            {
                                if (isSaveInProgress)
                                {
                                    throw new Exception("Save in Progress");
                                }

                                // Blocks until the asynchronous check finishes; its exceptions
                                // reach the catch below wrapped in an AggregateException.
                                CheckForProgress().Wait();
                            }
                            catch (Exception ex)
                            {
                                Logger.Error(ex);
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(displayPage, new Message
                                    {
                                        Title = "Fehler",
                                        TitleId = 25,
                                        Text = "Versuchen Sie diese Aktion zu einem späteren Zeitpunkt erneut",
                                        TextId = 28,
                                        ConfirmText = "OK",
                                        ConfirmTextId = 24
                                    });
                                });
                            }
                            finally
                            {
                                displayPage.IsWorking = false;
                            }
                        });
                    }
                    else
                    {
                        displayPage.IsWorking = false;
                    }
                }
            });
        }

        /// <summary>
        /// Removes an already checked-out claim on the external side, identified by RefundId as the
        /// bill number; any status other than OK throws, so the caller stops before its own delete.
        /// </summary>
        protected async Task DeleteAtNORTAFEN()
        {
            const string middlewarePath = "expense/deleteAtNORTAFEN";

            var requestBody = new RefundUriParameterModel
            {
                Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                BillNumber = this.RefundId
            };

            var (_, responseStatus) = await MiddlewareRequest.PostToMiddleware<StatusResponse>(middlewarePath, requestBody, true);
            if (responseStatus != HttpStatusCode.OK)
            {
                throw new Exception($"Failed middleware post request {middlewarePath} [{responseStatus}]");
            }
        }

        /// <summary>
        /// Releases the claim through the travel or expense unlock route; any status other than OK
        /// throws.
        /// </summary>
        protected async Task Unlock()
        {
            string middlewarePath = this.RefundType == RefundType.travel ? "travel/unlock" : "expense/unlock";

            var requestBody = new RefundUriParameterModel
            {
                Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                BillNumber = this.RefundId
            };

            var (_, responseStatus) = await MiddlewareRequest.PostToMiddleware<StatusResponse>(middlewarePath, requestBody, true);
            if (responseStatus != HttpStatusCode.OK)
            {
                throw new Exception($"Failed middleware post request {middlewarePath} [{responseStatus}]");
            }
        }

        /// <summary>
        /// Shows a type-specific failure toast; it is marshalled to the main thread because callers
        /// may run elsewhere.
        /// </summary>
        private void ShowDeleteError()
        {
            string deleteResultMessage = this.RefundType == RefundType.travel ? Language.GetTextById(137, "Die Reise konnte nicht gelöscht werden.") : Language.GetTextById(425, "Die Spesenabrechnung konnte nicht gelöscht werden.");

            Device.BeginInvokeOnMainThread(() => DependencyService.Get<IToast>().ShortAlert(deleteResultMessage));
        }

       
        /// <summary>
        /// Deletes the local claim after it has been sent and announces the receipt number. Both
        /// candidate texts get the number as parameter 1 before one is chosen by the user's
        /// forwarding setting; the literal fallbacks already contain it. A failed delete is logged
        /// and shown as a toast instead of being thrown.
        /// </summary>
        public async Task DeleteAfterSending(string receiptNr)
        {
            string successMessage;

            if (RefundType == RefundType.travel)
            {
                Language.UpdateParameterForTranslation(210, 1, receiptNr);
                Language.UpdateParameterForTranslation(377, 1, receiptNr);
                successMessage = SessionHandling.Instance.LoggedOnUser.ForwardTravelToNORTAFEN ? Language.GetTextById(210, "Die folgende Reise wurde an NORTAFEN weitergeleitet: " + receiptNr) : Language.GetTextById(377, "Die Reise finden Sie mit der ID " + receiptNr + " in NORTAFEN Web");
            }
            else
            {
                Language.UpdateParameterForTranslation(146, 1, receiptNr);
                Language.UpdateParameterForTranslation(378, 1, receiptNr);
                successMessage = SessionHandling.Instance.LoggedOnUser.ForwardExpenseToNORTAFEN ? Language.GetTextById(146, "Der folgende Spesenbeleg wurde an NORTAFEN weitergeleitet: "  + receiptNr) : Language.GetTextById(378, "Den Spesenbeleg finden Sie mit der ID "+ receiptNr + " in NORTAFEN Web");
            }

            try
            {
                 await Delete(successMessage);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                ShowDeleteError();
            }

        }

        /// <summary>
        /// Deletes without asking for confirmation. A status other than OK throws to the caller
        /// before any navigation happens. On success, the top page of the detail navigation stack
        /// is popped on the main thread, and the toast is shown only for a non-empty message.
        /// </summary>
        protected async Task Delete(string successMessage = null)
        {
            var requestBody = new IdRequestBody
            {
                Session = SessionHandling.Instance?.LoggedOnUser?.UserSession,
                User = SessionHandling.Instance?.LoggedOnUser?.UserEMail,
                Id = RefundId,
                ReturnAsJson = true
            };
            var (responseModel, responseStatus) = await MiddlewareRequest.PostToMiddleware<IdResponseModel>(DeletePath, requestBody, true);
            // Check unsuccessful responses
            if (responseStatus != HttpStatusCode.OK)
            {
                throw new Exception($"Failed middleware post request {DeletePath} [{responseStatus}]");
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Application.Current.MainPage is MasterDetailPage masterDetailPage &&
                    masterDetailPage.Detail is NavigationPage navigationPage)
                {
                    await navigationPage.PopAsync();

                    if (!string.IsNullOrEmpty(successMessage))
                    {
                        DependencyService.Get<IToast>().ShortAlert(successMessage);
                    }
                }
            });
        }

        /// <summary>
        /// Interactive delete. Defective claims only get a different dialog title, while
        /// checked-out claims that are not defective get a different message and are first removed
        /// on the external side. After OK, the steps run in this order: external removal,
        /// middleware delete, unlock when defective, then pop the page and show the toast. The
        /// first failure skips the remaining steps and shows the delete error. Cancel re-enables
        /// the page's delete item.
        /// </summary>
        public void Delete(RefundDisplayPage displayPage)
        {
            var requestBody = new IdRequestBody
            {
                Session = SessionHandling.Instance?.LoggedOnUser?.UserSession,
                User = SessionHandling.Instance?.LoggedOnUser?.UserEMail,
                Id = RefundId,
                ReturnAsJson = true
            };

            string alertTitle = Language.GetTextById(138, "Löschen");
            var confirmationMessage = "";
            var successMessage = "";

            if (RefundType == RefundType.travel)
            {
                confirmationMessage = Language.GetTextById(190, "Die Reise wird gelöscht.");
                successMessage = Language.GetTextById(136, "Die Reise wurde erfolgreich gelöscht.");
            }
            else
            {
                confirmationMessage = Language.GetTextById(139, "Der Spesenbeleg wird gelöscht.");
                successMessage = Language.GetTextById(426, "Die Spesenabrechnung wurde erfolgreich gelöscht.");
            }

            if (isDefected)
            {
                alertTitle = RefundType == RefundType.travel ? Language.GetTextById(405, "Reise defekt") : Language.GetTextById(404, "Spesenbeleg defekt");
            }
            else if (IsCheckedOut)
            {
                confirmationMessage = RefundType == RefundType.travel ? Language.GetTextById(427, "Die Reise wurde schon an NORTAFEN gesendet und wird auch dort gelöscht.") : Language.GetTextById(428, "Die Spesenabrechnung wurde schon an NORTAFEN gesendet und wird auch dort gelöscht.");
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                if (displayPage != null)
                {
                    bool isOK = await displayPage.DisplayAlert(alertTitle, confirmationMessage, Language.GetTextById(24, "OK"), Language.GetTextById(48, "Abbrechen"));

                    if (isOK)
                    {
                        try
                        {
                            if (IsCheckedOut && !isDefected)
                            {
                                await DeleteAtNORTAFEN();
                            }

                            var (responseModel, responseStatus) = await MiddlewareRequest.PostToMiddleware<IdResponseModel>(DeletePath, requestBody, true);
                            
                            if (responseStatus != HttpStatusCode.OK)
                            {
                                throw new Exception($"Failed middleware post request {DeletePath} [{responseStatus}]");
                            }
                            
                            if (isDefected)
                            {
                                await Unlock();
                            }

                            if (Application.Current.MainPage is MasterDetailPage masterDetailPage &&
                                masterDetailPage.Detail is NavigationPage navigationPage)
                            {
                                await navigationPage.PopAsync();
                                DependencyService.Get<IToast>().ShortAlert(successMessage);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex);
                            ShowDeleteError();
                        }
                    }
                    else
                    {
                        displayPage.DeleteItem.IsEnabled = true;
                    }
                }
            });
        }

        /// <summary>
        /// With index -1 a new page is created on every read and is not cached; otherwise the page
        /// in that slot is created on first access and kept. The index must be below
        /// expenseBills.Count.
        /// </summary>
        public ExpenseBillInputPage ExpenseBillInputPage
        {
            get
            {
                if (selectedExpenseBillIndex == -1)
                {
                    return CreateExpenseBillPage(selectedExpenseBillIndex);
                }
                else
                {
                    if (expenseBills[selectedExpenseBillIndex] != null)
                    {
                        return expenseBills[selectedExpenseBillIndex];
                    }
                    else
                    {
                        expenseBills[selectedExpenseBillIndex] = CreateExpenseBillPage(selectedExpenseBillIndex);
                        return expenseBills[selectedExpenseBillIndex];
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when the main page is a master-detail page with a NavigationPage as detail.
        /// Reading the AccountingInputPage property first ensures the accountingInputPage field
        /// exists before it is used. The page is initialised only when an earlier load did not
        /// work, and the push is marshalled to the main thread with refresh-on-pop.
        /// </summary>
        protected async Task EditAccountingInformation()
        {
            if (Application.Current.MainPage is MasterDetailPage masterDetailPage &&
                                     masterDetailPage.Detail is NavigationPage navigationPage)
            {
                if (!this.AccountingInputPage.LoadingWorked)
                {
                    await accountingInputPage.Init(AccountingType, accountingData, HandlePageLoadingError);
                }
                Device.BeginInvokeOnMainThread(async () => await PushToStackWithRefreshOnPopAsync(accountingInputPage, navigationPage));
            }
        }

        /// <summary>
        /// Shown when a page reports that required fields are missing; it is skipped when another
        /// message is already on screen.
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
                ConfirmTextId = 24,
            });
        }

        /// <summary>
        /// Creates the accounting page on first access and wires its callbacks. On continue, the
        /// page's Values become the claim's accounting data and the page's own DataArray, the
        /// summary is refreshed, and the claim is saved. A new page that already has values seeds
        /// accountingData.
        /// </summary>
        protected AccountingInputPage AccountingInputPage
        {
            get
            {
                if (accountingInputPage != null)
                {
                    return accountingInputPage;
                }
                else
                {
                    accountingInputPage = new AccountingInputPage();
                    accountingInputPage.FailElementSuccessAction = () =>
                    {
                        ShowRequiredFieldsError(accountingInputPage);
                    };
                    
                    accountingInputPage.ActionToContinue = new Action<SimpleInputPage>(page =>
                    {
                        this.accountingData = accountingInputPage.Values;
                        accountingInputPage.DataArray = this.accountingData;

                        RefreshAccounting();

                        SaveData(accountingInputPage);
                    });

                    if (accountingInputPage.Values.Count != 0)
                    {
                        accountingData = accountingInputPage.Values;
                    }

                    return accountingInputPage;
                }
            }
        }

        /// <summary>
        /// A page whose Index is negative or not below the bill count is a new bill: it gets Index
        /// = count (e.g. with 3 bills stored it becomes 3) and is appended to all three lists, and
        /// its values get an extra entry holding the current local time in milliseconds, which
        /// GetTimeStamp reads back. Otherwise the stored field and image lists at its Index are
        /// replaced. In both cases the page's current images become its baseline, and an image
        /// change on the page marks the claim's images as changed.
        /// </summary>
        protected void WriteIntoBillsData(ExpenseBillInputPage expenseInputPage)
        {
            if (expenseInputPage.Index < 0 || expenseInputPage.Index >= expenseBillsData.Count)
            {
                expenseInputPage.Index = expenseBillsData.Count;
                List<DisplayfieldModel> newExpenseBill = expenseInputPage.Values;
                long timeStamp = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

                newExpenseBill.Add(new DisplayfieldModel { TimeStamp = timeStamp });
                expenseBillsData.Add(newExpenseBill);
                expenseBillsImages.Add(expenseInputPage.Images);
                expenseBills.Add(expenseInputPage);
                expenseInputPage.DataArray = newExpenseBill;
                expenseInputPage.OldImages = expenseInputPage.Images;
                expenseInputPage.ImageData = expenseInputPage.OldImages;

                if (expenseInputPage is ExpenseBillInputForTravelPage expenseBillInputForTravelPage)
                {
                    expenseBillInputForTravelPage.SetTimeStamp(timeStamp);
                }
            }
            else
            {
                expenseBillsData[expenseInputPage.Index] = expenseInputPage.Values;
                expenseBillsImages[expenseInputPage.Index] = expenseInputPage.Images;
                expenseInputPage.DataArray = expenseInputPage.Values;
                expenseInputPage.OldImages = expenseInputPage.Images;
                expenseInputPage.ImageData = expenseInputPage.OldImages;
            }
            
            if (expenseInputPage.HaveImagesChanged)
            {
                HaveImagesChanged = true;
            }
        }

        /// <summary>
        /// Removes the bill at the page's Index from all three lists so they stay aligned,
        /// renumbers the remaining pages, clears the selection, runs the refresh callback and
        /// saves. The Index must be a valid position.
        /// </summary>
        protected void Delete(ExpenseBillInputPage expenseBill)
        {
            expenseBillsData.RemoveAt(expenseBill.Index);
            expenseBillsImages.RemoveAt(expenseBill.Index);
            expenseBills.RemoveAt(expenseBill.Index);
            RecomputeIndices(expenseBills);

            selectedExpenseBillIndex = -1;
            refreshAfterBillDeletion?.Invoke();

            SaveData(expenseBill);
        }

        /// <summary>
        /// Sets each page's Index to its list position; null slots still count, so [A, null, C]
        /// gives A=0 and C=2.
        /// </summary>
        protected void RecomputeIndices<T>(List<T> pages) where T: SimpleInputPage
        {
            int i = 0;
            foreach (var page in pages)
            {
                if (page != null)
                {
                    page.Index = i;
                }

                ++i;
            }
        }

        /// <summary>
        /// Distance is kmneu minus kmalt, never negative: 1200 and 1350 give 150, while 1350 and
        /// 1200 give 0. A value that does not parse counts as 0.
        /// </summary>
        public int GetTravelledKmBook(List<DisplayfieldModel> element)
        {
            int.TryParse(GetValue(element, "kmalt"), out int kmOld);
            int.TryParse(GetValue(element, "kmneu"), out int kmNew);
            return Math.Max(0, kmNew - kmOld);
        }

        /// <summary>
        /// The date field must read exactly day.month.year with two-digit day and month and a
        /// four-digit year, otherwise the date is DateTime.MinValue. When a time field is named and
        /// parses, e.g. "14:30", that time of day is added to the date.
        /// </summary>
        protected DateTime ExtractDateTime(List<DisplayfieldModel> data, string dateFieldName, string timeFieldName = null)
        {
            string dateText = GetDisplayedValue(data, dateFieldName);
            DateTime result = DateTime.MinValue;

            if (DateTime.TryParseExact(dateText, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            {
                result = date;
            }

            if (string.IsNullOrEmpty(timeFieldName))
            {
                return result;
            }

            string timeText = GetDisplayedValue(data, timeFieldName);
            if (TimeSpan.TryParse(timeText, out TimeSpan time))
            {
                result += time;
            }

            return result;
        }

        /// <summary>
        /// Replaces the image lists with those from the item, in the same order; a null item or one
        /// with no pictures leaves the list empty.
        /// </summary>
        public void FillPictures(ExpensePictureItemModel item)
        {
            expenseBillsImages.Clear();
            if (item?.ExpensePictures?.Count > 0)
            {
                foreach (List<ExpensePictureItemEntryModel> img in item.ExpensePictures)
                {
                    expenseBillsImages.Add(img);
                }
            }
        }
        
        /// <summary>
        /// Copies every image entry into a request model, keeping one inner list per bill, and
        /// uploads them all for this claim; a status other than OK throws.
        /// </summary>
        public async Task SavePicture()
        {
            var expenseImages = new List<List<RefundDisplayFieldModel>>();

            foreach (var actualExpenseImages in expenseBillsImages)
            {
                var actualImages = new List<RefundDisplayFieldModel>();

                foreach (var image in actualExpenseImages)
                {
                    actualImages.Add(new RefundDisplayFieldModel
                    {
                        Value = image.Value,
                        Type = image.Type,
                        DefaultValue = image.DefaultValue,
                        LabelText = image.LabelText,
                        Name = image.Name,
                        Required = image.Required,
                    });
                }

                expenseImages.Add(actualImages);
            }

            const string middlewarePath = "expense/Pictures";

            var picturesItem = new RefundPicturesItem
            {
                ExpenseImages = expenseImages
            };

            var requestBody = new RefundPicturesRequestModel
            {
                User = SessionHandling.Instance.LoggedOnUser.UserEMail,
                Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                Item = picturesItem,
                Id = RefundId,
                ReturnAsJson = true
            };

            var (_, responseStatus) = await MiddlewareRequest.PostToMiddleware<RefundPicturesResponseModel>(middlewarePath, requestBody, true);
            if (responseStatus != HttpStatusCode.OK)
            {
                throw new Exception($"Failed middleware post request {middlewarePath} [{responseStatus}]");
            }
        }
    }
}
