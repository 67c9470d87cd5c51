/*
 * Models one expense record: an accounting field list plus one field list per bill, shown on a
 * detail page with a per-bill amount and a running total, and sent to the middleware for saving
 * and forwarding. FillData loads a stored item into the inherited expenseBillsData list and adds a
 * null placeholder to expenseBills for each bill, so bill data, bill input pages and
 * expenseBillsImages share one index. DisplayPage builds its page lazily and starts loading
 * pictures; the Refresh methods rebuild cached texts and push them into that page once it exists.
 * Forwarding runs CheckForProgress, then CheckInputs, then SendToProgress, and every bill page
 * must exist and be loaded before the checks run. New records start in InitialInputPage, whose two
 * tabs continue through ContinueFromInitialInput into SaveData.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.BusinessObjects;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Flurl.Http;
using StaffApp.Models;
using StaffApp.Models.Expense;
using StaffApp.UIElements;
using Xamarin.Forms;

namespace StaffApp.DataObjects
{
    /// <summary>
    /// Expense variant of Refund that uses accounting type "spesen" and keeps its bills as parallel
    /// lists of field data, input pages and images, all indexed by bill position.
    /// </summary>
    public class Expense : Refund
    {
        #region Attributes
        /// <summary>
        /// Starts as the logged-on user's trip country and is replaced by the "land" accounting
        /// value in FillData; it is handed to every bill input page before that page's Init.
        /// </summary>
        private string country;
        #endregion

        #region Internal Data Objects
        /// <summary>
        /// Bill tab of the initial tabbed page; GetPicturesOfExpense also shows its connection
        /// error message on this page.
        /// </summary>
        private ExpenseBillInputPage expenseBillInput = null;
        /// <summary>
        /// Recomputed from zero on every RefreshBillsAsListElements call, so it never holds amounts
        /// from an earlier pass.
        /// </summary>
        private double expenseSum = 0;
        /// <summary>
        /// The item given to FillData; SaveData compares new data against it and DisplayPage reads
        /// its LastChanged, so it must be set before either runs on a checked-out expense.
        /// </summary>
        private ExpenseItem originalItem = null;
        /// <summary>
        /// These cached display lists stay null until first built; DisplayPage uses null to decide
        /// which of them it still has to build.
        /// </summary>
        private List<AdditonalInfo> additonalInfos = null;
        private List<string> headingTexts = null;
        private List<System.Tuple<string, string>> redValueTexts = null;
        private List<StandardListElement> billsAsListElements = null;
        /// <summary>
        /// Created on the first DisplayPage read; until then the Refresh methods only update the
        /// caches and skip pushing to the page.
        /// </summary>
        private RefundDisplayPage displayPage = null;
        #endregion

        #region Overwritten Properties
        /// <summary>
        /// Passed to the accounting input page's Init so it loads the field set for expenses.
        /// </summary>
        protected override string AccountingType => "spesen";
        public override RefundType RefundType => RefundType.expense;
        #endregion

        #region Constructor
        public Expense() : base()
        {
            country = SessionHandling.Instance.LoggedOnUser.TripCountry;

            // Runs after a bill is deleted: it rebuilds the list rows and total from the remaining
            // bill data and, if the page exists, shows the new rows.
            refreshAfterBillDeletion = () =>
            {
                RefreshBillsAsListElements();
                if (displayPage != null)
                {
                    displayPage.ListItems = billsAsListElements;
                }
            };
        }
        #endregion

        #region Overwritten Methods
        /// <summary>
        /// Loads a stored item: it copies state flags, takes the accounting list and its "land"
        /// country, sets the status line, and queues each bill without creating its page.
        /// </summary>
        public void FillData(ExpenseItem item)
        {
            originalItem = item;
            IsCheckedOut = item.IsCheckedOut;
            HasDataChanged = item.HasChangedFromNORTAFEN;
            ImageSource = "expense_receipt.png";

            if (item.Accounting != null)
            {
                accountingData = item.Accounting;
                country = GetValue(accountingData, "land");
                RefreshAccounting(item.Accounting);
            }

            // Status line choice: a stored StatusDescription wins; otherwise a checked-out item
            // that has accounting data shows its "rstatus" display value; anything else shows the
            // localized draft text.
            SubtitleLineTwo = item.StatusDescription != null ? item.StatusDescription : (IsCheckedOut && (accountingData != null) ? GetDisplayedValue(accountingData, "rstatus") : Language.GetTextById(417, "Entwurf"));

            if (item.ExpenseBills != null)
            {
                foreach (List<DisplayfieldModel> expenseBillItem in item.ExpenseBills)
                {
                    expenseBillsData.Add(expenseBillItem);
                    // A null page keeps expenseBills the same length as expenseBillsData; the real
                    // page is created only when the bill is opened or when CheckForProgress fills
                    // all gaps.
                    expenseBills.Add(null);
                }

                // The list is rebuilt only when bills exist; with no bills the cached rows stay
                // null and DisplayPage builds them later.
                RefreshBillsAsListElements();
            }

            RefreshButtonList();
        }

        /// <summary>
        /// Builds up to three info rows in fixed order, "kst", "ktr" and "projekt"; a row whose
        /// field has no label text gets a localized default label instead of a bare colon.
        /// </summary>
        protected void RefreshAdditonalInfos(List<DisplayfieldModel> displayField)
        {
            additonalInfos = new List<AdditonalInfo>();

            AdditonalInfo infoElement;
            if (TryCreateAdditonalInfoEntry("kst", displayField, out infoElement))
            {
                // TryCreateAdditonalInfoEntry appends ":" to LabelText, so a null or empty label
                // yields exactly ":", and that value triggers the fallback label.
                if (":" == infoElement.Label)
                {
                    infoElement.Label = Language.GetTextById(399, "Kostenstelle") + ":";
                }
                additonalInfos.Add(infoElement);
            }
            if (TryCreateAdditonalInfoEntry("ktr", displayField, out infoElement))
            {
                if (":" == infoElement.Label)
                {
                    infoElement.Label = Language.GetTextById(400, "Kostenträger") + ":";
                }
                additonalInfos.Add(infoElement);
            }
            if (TryCreateAdditonalInfoEntry("projekt", displayField, out infoElement))
            {
                if (":" == infoElement.Label)
                {
                    infoElement.Label = Language.GetTextById(398, "Projekt") + ":";
                }
                additonalInfos.Add(infoElement);
            }

            if (displayPage != null)
            {
                // The new list is pushed to the page's AdditionalInfos, so an open detail page
                // shows the rebuilt rows.
                DisplayPage.AdditionalInfos = additonalInfos;
            }
        }

        /// <summary>
        /// Override with the same three keys that uses the inherited lookup overload taking only a
        /// name, so it has no fallback label for empty label text.
        /// </summary>
        protected override void RefreshAdditonalInfos()
        {
            additonalInfos = new List<AdditonalInfo>();

            AdditonalInfo infoElement;
            if (TryCreateAdditonalInfoEntry("kst", out infoElement))
            {
                additonalInfos.Add(infoElement);
            }
            if (TryCreateAdditonalInfoEntry("ktr", out infoElement))
            {
                additonalInfos.Add(infoElement);
            }
            if (TryCreateAdditonalInfoEntry("projekt", out infoElement))
            {
                additonalInfos.Add(infoElement);
            }

            if (displayPage != null)
            {
                DisplayPage.AdditionalInfos = additonalInfos;
            }
        }

        /// <summary>
        /// Finds the first field whose Name matches infoName exactly, taking DisplayValue and
        /// falling back to Value; it returns false when the field is missing or both values are
        /// empty. Example: DisplayValue "" and Value "4711" with LabelText "Kostenstelle" give
        /// label "Kostenstelle:" and value "4711". The field list must not be null, since
        /// FirstOrDefault is called on it.
        /// </summary>
        protected bool TryCreateAdditonalInfoEntry(string infoName, List<DisplayfieldModel> field, out AdditonalInfo infoElement)
        {
            infoElement = null;

            DisplayfieldModel displayfield = field.FirstOrDefault(x => string.Equals(x.Name, infoName));
            string fieldResult = displayfield?.DisplayValue;
            if (fieldResult.IsNullOrEmpty())
            {
                fieldResult = displayfield?.Value;
            }
            if (!fieldResult.IsNullOrEmpty())
            {
                infoElement = new AdditonalInfo()
                {
                    Label = displayfield?.LabelText + ":",
                    Value = fieldResult
                };
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets Title to the localized default, then to the "zweck" value if present, and Subtitle
        /// to the "beldatum" value; headingTexts gets only the entries that were found.
        /// </summary>
        protected void RefreshHeadingTexts(List<DisplayfieldModel> accountingItems)
        {
            headingTexts = new List<string>();

            Title = Language.GetTextById(50, "Spesenbeleg");
            Subtitle = null;

            if ((accountingItems != null) && (accountingItems.Count > 0))
            {
                string title = GetDisplayedValue(accountingItems, "zweck");
                if (!title.IsNullOrEmpty())
                {
                    Title = title;
                    headingTexts.Add(Title);
                }

                string subTitle = GetDisplayedValue(accountingItems, "beldatum");
                // SortDate changes only when the date text matches "dd.MM.yyyy" exactly with
                // invariant culture; any other text leaves the previous SortDate.
                if (DateTime.TryParseExact(subTitle, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var beldat))
                {
                    SortDate = beldat;
                }
                // Subtitle and its heading entry are set even when the date text is null or empty,
                // so headingTexts can hold an empty entry.
                Subtitle = subTitle;
                headingTexts.Add(subTitle);
            }

            if (displayPage != null)
            {
                DisplayPage.HeadingTexts = headingTexts;
            }
        }

        /// <summary>
        /// The list must not be null; an empty list changes nothing, leaving heading and info texts
        /// as they were.
        /// </summary>
        protected void RefreshAccounting(List<DisplayfieldModel> accounting)
        {
            if (accounting.Count > 0)
            {
                RefreshHeadingTexts(accounting);
                RefreshAdditonalInfos(accounting);
            }
        }

        /// <summary>
        /// Same as the overload above but reads accountingData and never changes SortDate.
        /// </summary>
        protected override void RefreshHeadingTexts()
        {
            headingTexts = new List<string>();

            Title = Language.GetTextById(50, "Spesenbeleg");
            Subtitle = null;

            if ((accountingData != null) && (accountingData.Count > 0))
            {
                string title = GetDisplayedValue(accountingData, "zweck");
                if (!string.IsNullOrEmpty(title))
                {
                    Title = title;
                    headingTexts.Add(Title);
                }

                string subTitle = GetDisplayedValue(accountingData, "beldatum");
                Subtitle = subTitle;
                headingTexts.Add(subTitle);
            }

            if (displayPage != null)
            {
                DisplayPage.HeadingTexts = headingTexts;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Creates the single add-bill button; Clicked handlers run in the order added, so the
        /// button is disabled before CreateNewExpenseBill starts and repeated taps cannot open
        /// several pages. The error paths of SendToProgress and HandleNewItemPageLoadingError
        /// enable it again.
        /// </summary>
        protected override void RefreshButtonList()
        {
            autoTranslationButtons = new List<AutoTranslationButton>();

            AutoTranslationButton addExpenseBillButton = new AutoTranslationButton()
            {
                Text = "Beleg erfassen",
                TextId = 151
            };
            addExpenseBillButton.Clicked += delegate (object sender, EventArgs args)
            {
                addExpenseBillButton.IsEnabled = false;
            };
            addExpenseBillButton.Clicked += CreateNewExpenseBill;
            autoTranslationButtons.Add(addExpenseBillButton);
        }

        /// <summary>
        /// Rebuilds one list row per bill and the total. For category "spesen" the "betrag" amount
        /// is used, or "satz" times "anzahl" when "betrag" is missing or zero; other categories sum
        /// every field whose name starts with "wert". Each amount is divided by the bill's
        /// conversion rate before it is added to expenseSum.
        /// </summary>
        private void RefreshBillsAsListElements()
        {
            billsAsListElements = new List<StandardListElement>();
            expenseSum = 0;

            foreach (List<DisplayfieldModel> expenseBillItem in expenseBillsData)
            {
                StandardListElement currencyValueListElement = new StandardListElement()
                {
                    ImageSource = "expense_receipt.png"
                };

                string category = GetValue(expenseBillItem, "kategorie");
                // The rate is the divisor for every amount of this bill, so a rate of 2 halves
                // every amount shown and added to the total.
                double conversionRate = FindConversionRate(expenseBillItem);

                if (string.Equals(category, "spesen"))
                {
                    currencyValueListElement.Title = GetDisplayedValue(expenseBillItem, "spesa");
                    string currencyValue = GetDisplayedValue(expenseBillItem, "betrag");
                    // German culture reads a comma as the decimal separator and a dot as grouping,
                    // so "1.234,50" parses to 1234.5; a zero amount counts as missing and falls
                    // through to "satz" times "anzahl".
                    if (double.TryParse(currencyValue, NumberStyles.Any, CultureInfo.CreateSpecificCulture("de-DE"), out var amount) && (amount != 0.0))
                    {
                        // Example: "betrag" "12,50" with conversion rate 1.25 gives 10, which is
                        // added to expenseSum and shown formatted on the right.
                        amount = amount / conversionRate;
                        expenseSum += amount;
                        currencyValueListElement.InfoToTheRight = CurrencyValueListElement.FormatAsCurrency(amount);
                    }
                    else
                    {
                        string satzValue = GetDisplayedValue(expenseBillItem, "satz");
                        string anzahlValue = GetDisplayedValue(expenseBillItem, "anzahl");
                        if (double.TryParse(satzValue, NumberStyles.Any, CultureInfo.CreateSpecificCulture("de-DE"), out var satz) &&
                            double.TryParse(anzahlValue, NumberStyles.Any, CultureInfo.CreateSpecificCulture("de-DE"), out var anzahl))
                        {
                            // Example: "satz" "24,00" and "anzahl" "2" at rate 1 give 48; if
                            // either value does not parse, the row shows no amount and adds
                            // nothing to the total.
                            double localcurrencyValueDouble = satz * anzahl / conversionRate;
                            expenseSum += localcurrencyValueDouble;
                            currencyValueListElement.InfoToTheRight = CurrencyValueListElement.FormatAsCurrency(localcurrencyValueDouble);
                        }
                    }
                }
                else
                {
                    currencyValueListElement.Title = GetDisplayedValue(expenseBillItem, "kategorie");
                    double currencyValueDouble = 0.0;
                    bool valueFound = false;

                    // Fields with a null Name are filtered out before StartsWith is called, which
                    // would otherwise throw.
                    foreach (DisplayfieldModel displayField in expenseBillItem.Where(x => (x.Name != null) && (x.Name.StartsWith("wert"))))
                    {
                        // Each "wert" field is parsed from its raw Value, not its display value;
                        // fields that do not parse are skipped.
                        if (double.TryParse(displayField?.Value, NumberStyles.Any, CultureInfo.CreateSpecificCulture("de-DE"), out var amount))
                        {
                            valueFound = true;
                            currencyValueDouble += (amount / conversionRate);
                        }
                    }
                    expenseSum += currencyValueDouble;
                    // When no "wert" field parsed, the right side is left empty instead of showing
                    // a formatted zero.
                    currencyValueListElement.InfoToTheRight = valueFound ? CurrencyValueListElement.FormatAsCurrency(currencyValueDouble) : "";

                    if (string.Equals(category, "kmbuch"))
                    {
                        // A "kmbuch" row shows kilometres instead of money, but the converted
                        // "wert" amount was already added to expenseSum above.
                        currencyValueListElement.InfoToTheRight = GetTravelledKmBook(expenseBillItem).ToString() + " km";
                    }
                }

                string betrag = GetDisplayedValue(expenseBillItem, "besch");
                // The "besch" value is the subtitle unless it is empty or equal to the title;
                // otherwise the "bemerk" value is used.
                currencyValueListElement.Subtitle = !string.IsNullOrEmpty(betrag) && (currencyValueListElement.Title != betrag) ? betrag : GetDisplayedValue(expenseBillItem, "bemerk");

                billsAsListElements.Add(currencyValueListElement);
            }

            // The total becomes this record's own right-hand info and the single red value line of
            // the detail page.
            InfoToTheRight = CurrencyValueListElement.FormatAsCurrency(expenseSum);

            redValueTexts = new List<Tuple<string, string>>()
            {
                Tuple.Create(Language.GetTextById(161, "Gesamtbetrag") + ":", InfoToTheRight)
            };

            if (displayPage != null)
            {
                DisplayPage.RedValueTexts = redValueTexts;
            }
        }

        /// <summary>
        /// Opens the bill at index on the detail navigation stack; nothing happens unless the main
        /// page is a MasterDetailPage whose Detail is a NavigationPage. The index must be valid for
        /// expenseBills, expenseBillsData and expenseBillsImages.
        /// </summary>
        private async Task OpenExpenseInputPage(int index)
        {
            selectedExpenseBillIndex = index;

            Page mainPage = Application.Current.MainPage;
            if (mainPage is MasterDetailPage masterDetailPage)
            {
                mainPage = masterDetailPage.Detail;
                if (mainPage is NavigationPage navigationPage)
                {
                    ExpenseBillInputPage chosenExpenseBill = expenseBills[index];
                    if (chosenExpenseBill != null)
                    {
                        // A page that loaded before is reused as is; only a failed or never-run
                        // load is initialized again with this bill's data and image.
                        if (!chosenExpenseBill.LoadingWorked)
                        {
                            chosenExpenseBill.Country = country;
                            await chosenExpenseBill.Init(expenseBillsData[index], expenseBillsImages[index], HandlePageLoadingError);
                        }
                        else
                        {
                            // A reused page gets its delete item back when its toolbar is empty.
                            if ((chosenExpenseBill.ToolbarItems.Count == 0) && (chosenExpenseBill.DeleteItem != null))
                            {
                                chosenExpenseBill.ToolbarItems.Add(chosenExpenseBill.DeleteItem);
                            }
                        }
                    }
                    else
                    {
                        // A null placeholder means the bill has no page yet, so one is taken from
                        // the ExpenseBillInputPage property and initialized with the stored data.
                        chosenExpenseBill = ExpenseBillInputPage;
                        chosenExpenseBill.Country = country;
                        await chosenExpenseBill.Init(expenseBillsData[selectedExpenseBillIndex], expenseBillsImages[index], HandlePageLoadingError);
                    }

                    // Pushing is posted to the main thread because navigation must run there.
                    Device.BeginInvokeOnMainThread(async () => await PushToStackWithRefreshOnPopAsync(chosenExpenseBill, navigationPage));
                }
            }
        }
        #endregion

        #region Subpages
        /// <summary>
        /// Builds the detail page on first read: it starts the picture request, creates edit and
        /// send toolbar items, makes sure buttons, bill rows and accounting texts exist, and wires
        /// row taps to OpenExpenseInputPage. Later reads return the same page.
        /// </summary>
        public override DetailPage DisplayPage
        {
            get
            {
                if (displayPage == null)
                {
                    // This async void call returns at its first await, so the page is built while
                    // pictures still load; a successful load clears IsListLoading.
                    GetPicturesOfExpense();

                    ToolbarItem accountingItem = new ToolbarItem() { IconImageSource = "edit_white.png" };
                    accountingItem.Clicked += async (object o, EventArgs s) => await EditAccountingInformation();

                    ToolbarItem forwardItem = new ToolbarItem() { IconImageSource = "send_white.png" };
                    forwardItem.Clicked += Confirm;

                    if (autoTranslationButtons == null)
                    {
                        RefreshButtonList();
                    }

                    if ((billsAsListElements == null) || (redValueTexts == null))
                    {
                        RefreshBillsAsListElements();
                    }

                    if ((headingTexts == null) || (additonalInfos == null))
                    {
                        RefreshAccounting();
                    }

                    displayPage = new RefundDisplayPage()
                    {
                        Title = Language.GetTextById(50, "Spesenbeleg"),
                        ImageSource = "expense_receipt.png",
                        ImageHeight = 64.0,
                        AccountingItem = accountingItem,
                        ForwardItem = forwardItem,

                        HeadingTexts = headingTexts,
                        RedValueTexts = redValueTexts,
                        AdditionalInfos = additonalInfos,
                        SeperatorLineVisible = true,

                        ButtonList = autoTranslationButtons,
                        ListItems = billsAsListElements,
                        ListItemSelected = async delegate (int e) { await OpenExpenseInputPage(e); }
                    };

                    // Deleting is offered when the user has the delete right or the expense is not
                    // checked out.
                    if (SessionHandling.Instance.LoggedOnUser.HasRightToDeleteExpenseAtNORTAFEN || !IsCheckedOut)
                    {
                        ToolbarItem deleteItem = new ToolbarItem() { IconImageSource = "delete_white.png" };
                        deleteItem.Clicked += delegate (object sender, EventArgs e)
                        {
                            deleteItem.IsEnabled = false;
                            Delete(sender, e);
                        };
                        displayPage.DeleteItem = deleteItem;
                    }

                    // A checked-out expense that was never saved locally has LastChanged at
                    // DateTime.MinValue; leaving the page then unlocks it. SaveData clears this
                    // action once a save starts.
                    if (IsCheckedOut && originalItem.LastChanged == DateTime.MinValue)
                    {
                        displayPage.PoppedAction = async delegate { await Unlock(); };
                    }

                    // The spinner stays on while there are fewer images than bills; if
                    // expenseBillsData is null, the lifted comparison is false.
                    if ((expenseBillsImages == null) || (expenseBillsImages.Count < expenseBillsData?.Count))
                    {
                        displayPage.IsListLoading = true;
                    }
                }

                return displayPage;
            }
        }

        /// <summary>
        /// Loads the pictures for RefundId. Request failures are logged and shown as a connection
        /// message; a bad status or a failure while filling marks the record defective and deletes
        /// it through the display page.
        /// </summary>
        private async void GetPicturesOfExpense()
        {
            List<ExpensePictureUserEntryModel> responseModel;
            HttpStatusCode responseStatus;
            try
            {
                (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<List<ExpensePictureUserEntryModel>>("expense/Pictures", new ExpensePictureUriParameterModel
                {
                    Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                    User = SessionHandling.Instance.LoggedOnUser.UserEMail,
                    Id = RefundId
                });
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                Action callback = null;
                // Only an XHRErrorException whose code differs from xhrErrorJsonOrBackend gets a
                // callback, which logs the user out to the login screen after the message is
                // confirmed.
                if (ex is XHRErrorException xhrErrorException && xhrErrorException.ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
                {
                    callback = () => SessionHandling.Instance.LogOutAndReturnToLogin(true);
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    Message message;
                    // Messages starting with "Failed Middleware" (ignoring case) and Flurl HTTP
                    // errors get the generic server text; any other exception shows its own
                    // message.
                    if (!ex.Message.StartsWith("Failed Middleware", true, CultureInfo.InvariantCulture) && !(ex is FlurlHttpException))
                    {
                        message = new Message()
                        {
                            Title = "Verbindungsfehler",
                            TitleId = 31,

                            Text = ex.Message,

                            ConfirmText = "OK",
                            ConfirmTextId = 24
                        };
                    }
                    else
                    {
                        message = new Message()
                        {
                            Title = "Verbindungsfehler",
                            TitleId = 31,

                            Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
                            TextId = 32,

                            ConfirmText = "OK",
                            ConfirmTextId = 24
                        };
                    }
                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(expenseBillInput, message, callback);
                });
                return;
            }

            try
            {
                if (responseStatus == HttpStatusCode.OK)
                {
                    // Only the first entry of the response is used; an empty list throws here and
                    // is handled by the catch below like a failed status.
                    FillPictures(responseModel[0]?.Item);
                    if (displayPage != null)
                    {
                        displayPage.IsListLoading = false;
                    }
                }
                else
                {
                    throw new Exception(string.Format("Failed loading {0} [{1}]", "expense/Pictures", responseStatus));
                }
            }
            catch (Exception ex)
            {
                // A record whose pictures cannot be loaded is flagged defective and, if its page
                // was built, deleted.
                isDefected = true;
                Logger.Error(ex);

                if (displayPage != null)
                {
                    Delete(displayPage);
                }
            }
        }

        /// <summary>
        /// Asks for confirmation before forwarding; the user's forward setting chooses the
        /// question, and the second choice joins two texts with a line break.
        /// </summary>
        private void Confirm(object sender, EventArgs e)
        {
            if (SessionHandling.Instance?.LoggedOnUser != null)
            {
                ConfirmForward(SessionHandling.Instance.LoggedOnUser.ForwardExpenseToNORTAFEN
                    ? Language.GetTextById(242, "Wollen Sie den Spesenbeleg zur Genehmigung weiterleiten?")
                    : Language.GetTextById(371, "Wollen Sie den Spesenbeleg zur Bearbeitung an NORTAFEN Web schicken?") + "\n"
                        + Language.GetTextById(372, "Der Spesenbeleg muss dann im NORTAFEN Web zur Genehmigung weitergeleitet werden."), displayPage);
            }
        }

        /// <summary>
        /// Adapter so the delete toolbar item can call the inherited Delete with the display page.
        /// </summary>
        private void Delete(object sender, EventArgs e)
        {
            Delete(displayPage);
        }

        /// <summary>
        /// Opens an empty bill page; index -1 marks the next save as a new bill, and Init gets null
        /// data and image. It only acts when the detail page is a NavigationPage.
        /// </summary>
        private async void CreateNewExpenseBill(object sender, EventArgs e)
        {
            selectedExpenseBillIndex = -1;
            ExpenseBillInputPage newExpenseBillPage = ExpenseBillInputPage;

            Page mainPage = Application.Current.MainPage;
            if (mainPage is MasterDetailPage masterDetailPage)
            {
                mainPage = masterDetailPage.Detail;
                if (mainPage is NavigationPage navigationPage)
                {
                    newExpenseBillPage.Country = country;
                    await newExpenseBillPage.Init(null, null, HandlePageLoadingError);
                    Device.BeginInvokeOnMainThread(async () => await PushToStackWithRefreshOnPopAsync(newExpenseBillPage, navigationPage));
                }
            }
        }

        #region Complex handling AccountingInputPage
        /// <summary>
        /// Prepares every page before validation: it loads the accounting page if needed, fills
        /// every null bill slot with a page, then initializes each page that has not loaded.
        /// CheckShownLists in CheckInputs needs all of them present and loaded. Without a logged-on
        /// user it returns to the login page instead of checking.
        /// </summary>
        protected override async Task CheckForProgress()
        {
            if ((accountingInputPage == null) || (!accountingInputPage.LoadingWorked))
            {
                accountingInputPage = AccountingInputPage;
                await accountingInputPage.Init(AccountingType, accountingData, HandleNewItemPageLoadingError);
            }

            for (int i = 0; i < expenseBills.Count; i++)
            {
                // After this loop selectedExpenseBillIndex holds the last filled slot, or keeps
                // its old value if no slot was empty.
                if (expenseBills[i] == null)
                {
                    selectedExpenseBillIndex = i;
                    expenseBills[i] = ExpenseBillInputPage;
                }
            }

            for (int i = 0; i < expenseBills.Count; i++)
            {
                if (!expenseBills[i].LoadingWorked)
                {
                    int expenseBillIndex = i;
                    // Each page is initialized with the data and image at its own index, so
                    // expenseBillsImages must have an entry for every bill.
                    await expenseBills[expenseBillIndex].Init(expenseBillsData[expenseBillIndex], expenseBillsImages[expenseBillIndex], HandleNewItemPageLoadingError);
                }
            }

            if (SessionHandling.Instance.LoggedOnUser != null)
            {
                await CheckInputs();
            }
            else
            {
                Application.Current.MainPage = SessionHandling.Instance.NavigationPageForLogin;
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(
                    SessionHandling.Instance.NavigationPageForLogin,
                    new Message()
                    {
                        Title = "Verbindungsfehler",
                        TitleId = 31,

                        Text = "Die Session ist ungültig oder abgelaufen. Ihre letzte Aktion konnte ev. nicht ausgeführt werden. Bitte melden Sie sich erneut an.",
                        TextId = 43,

                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    });
            }
        }

        /// <summary>
        /// Validates all pages and routes to the first problem. firstError is -1 for none, 0 for
        /// accounting and n+1 for bill n; for example, with accounting fine and the bill at index 2
        /// failing, firstError is 3 and bill 2 opens. The accounting result is checked first, so it
        /// takes precedence over any bill.
        /// </summary>
        protected override async Task CheckInputs()
        {
            int firstError = -1;

            bool isAccountingOk = accountingInputPage.CheckShownLists();
            if (!isAccountingOk)
            {
                firstError = 0;
            }

            foreach (ExpenseBillInputPage expenseBill in expenseBills)
            {
                bool isExpenseBillOk = expenseBill.CheckShownLists();

                // Only the first failing bill is recorded; later failures keep the earlier index.
                if (!isExpenseBillOk && firstError == -1)
                {
                    // Relies on each page's Index matching its position in expenseBills, since the
                    // value is later used as a list index.
                    firstError = expenseBill.Index + 1;
                }

                // Kilometre bills are checked as the loop reaches them; a failure opens that bill,
                // shows the error and returns, so later bills are not checked and nothing is
                // forwarded.
                if (IsKmBook(expenseBill))
                {
                    var (kmBeginDateTime, kmEndDateTime) = GetKmBookBeginAndEndDateTime(expenseBill);
                    var (kmAlt, kmNeu) = GetKmBookMileage(expenseBill);

                    // Equal readings pass; only a "kmalt" value greater than the "kmneu" value is
                    // rejected.
                    if (kmAlt > kmNeu)
                    {
                        await OpenExpenseInputPage(expenseBill.Index);
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(expenseBill, new Message
                        {
                            Title = "Fehler",
                            TitleId = 25,
                            Text = "Der neue Kilometerstand muss größer als der alte Kilometerstand sein.",
                            TextId = 326,
                            ConfirmText = "OK",
                            ConfirmTextId = 24
                        });
                        return;
                    }
                    if (kmEndDateTime < kmBeginDateTime)
                    {
                        await OpenExpenseInputPage(expenseBill.Index);
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(expenseBill, new Message
                        {
                            Title = "Fehler",
                            TitleId = 25,
                            Text = "Ende Datum und Zeit muss größer als Beginn Datum und Zeit sein.",
                            TextId = 193,
                            ConfirmText = "OK",
                            ConfirmTextId = 24
                        });
                        return;
                    }
                }
            }

            // Forwarding happens only when every list check passed and no kilometre check returned
            // early.
            if (firstError == -1)
            {
                await SendToProgress();
            }
            else if (firstError == 0)
            {
                await EditAccountingInformation();
            }
            else
            {
                await OpenExpenseInputPage(firstError - 1);
            }
        }

        /// <summary>
        /// A bill is a kilometre bill when its "kategorie" value is exactly "kmbuch".
        /// </summary>
        private bool IsKmBook(ExpenseBillInputPage expenseBill)
        {
            string spesenCategory = GetValue(expenseBill.DataArray, "kategorie");
            return "kmbuch" == spesenCategory;
        }

        /// <summary>
        /// Begin and end both take their date from "abfahrtd" and differ only in time field, so a
        /// departure time of 18:00 with an arrival time of 08:00 gives an end before the begin.
        /// </summary>
        private (DateTime, DateTime) GetKmBookBeginAndEndDateTime(ExpenseBillInputPage expenseBill)
            => (ExtractDateTime(expenseBill.DataArray, "abfahrtd", "abfahrtz"), ExtractDateTime(expenseBill.DataArray, "abfahrtd", "ankunftz"));

        /// <summary>
        /// Values that do not parse become 0; for example "kmalt" "12000" with an empty "kmneu"
        /// gives (12000, 0), which fails the mileage check, while two empty values pass.
        /// </summary>
        private (int, int) GetKmBookMileage(ExpenseBillInputPage expenseBill)
        {
            int.TryParse(GetValue(expenseBill.DataArray, "kmalt"), out int kmAlt);
            int.TryParse(GetValue(expenseBill.DataArray, "kmneu"), out int kmNew);
            return (kmAlt, kmNew);
        }
        #endregion

        /// <summary>
        /// Forwarding uses the user's ForwardExpenseToNORTAFEN setting to choose between sending for
        /// approval and sending for processing. The buttons disabled on tap are enabled again on
        /// every path except success.
        /// </summary>
        protected override async Task SendToProgress()
        {
            try
            {
                (var responseModel, var responseStatus) = await MiddlewareRequest.PostToMiddleware<ExpenseForwardResponseModel>("expense/forward", new ExpenseForwardRequestModel
                {
                    Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                    User = SessionHandling.Instance.LoggedOnUser.UserEMail,
                    Id = RefundId,
                    Forward = SessionHandling.Instance.LoggedOnUser.ForwardExpenseToNORTAFEN
                }, true);

                if (responseStatus == HttpStatusCode.OK)
                {
                    // On "ok" the record is no longer checked out and is removed locally under the
                    // returned receipt number, or under RefundId when none is returned.
                    if ("ok" == responseModel.Status)
                    {
                        IsCheckedOut = false;
                        string receiptNr = string.IsNullOrEmpty(responseModel.ReceiptNr) ? RefundId : responseModel.ReceiptNr;
                        await DeleteAfterSending(receiptNr);
                    }
                    else if ("error" == responseModel.Status)
                    {
                        // On "error" the server's own message is shown; when IsFixable is false
                        // the local record is deleted and the current page is popped.
                        foreach (AutoTranslationButton button in autoTranslationButtons)
                        {
                            Device.BeginInvokeOnMainThread(delegate { button.IsEnabled = true; });
                        }

                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(
                            displayPage,
                            new Message()
                            {
                                Title = "Fehler",
                                TitleId = 25,

                                Text = responseModel.Message,

                                ConfirmText = "OK",
                                ConfirmTextId = 24
                            }
                        );

                        if (!responseModel.IsFixable)
                        {
                            // The cast selects the string overload of the base Delete with a null
                            // argument.
                            await base.Delete((string)null);
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                Page mainPage = Application.Current.MainPage;
                                if (mainPage is MasterDetailPage masterDetailPage)
                                {
                                    mainPage = masterDetailPage.Detail;
                                    if (mainPage is NavigationPage navigationPage)
                                    {
                                        await navigationPage.PopAsync();
                                    }
                                }
                            });
                        }
                    }
                    else
                    {
                        foreach (AutoTranslationButton button in autoTranslationButtons)
                        {
                            Device.BeginInvokeOnMainThread(delegate { button.IsEnabled = true; });
                        }

                        // Any other status is treated as a failure and ends in the catch below
                        // with the generic message.
                        throw new Exception();
                    }
                }
                else
                {
                    throw new Exception(string.Format("Failed middleware post request {0} [{1}]", "expense/forward", responseStatus));
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a non-OK status, ends here.
                Logger.Error(ex);

                foreach (AutoTranslationButton button in autoTranslationButtons)
                {
                    Device.BeginInvokeOnMainThread(delegate { button.IsEnabled = true; });
                }

                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(
                    displayPage,
                    new Message()
                    {
                        Title = "Fehler",
                        TitleId = 25,

                        Text = "NORTAFEN konnte den Spesenbeleg nicht verarbeiten.",
                        TextId = 147,

                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    }
                );
            }
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Builds the tabbed page for a new expense on first use: a bill tab and an accounting tab,
        /// both continuing through ContinueFromInitialInput. Later reads reset both tabs' values
        /// instead, and every read selects the bill tab.
        /// </summary>
        public override Page InitialInputPage
        {
            get
            {
                if (tabbedPage == null)
                {
                    tabbedPage = new TabbedPage()
                    {
                        Title = Language.GetTextById(50, "Spesenbeleg"),
                        BarBackgroundColor = App.BarBackground,
                        UnselectedTabColor = App.FadedText,
                        SelectedTabColor = App.BarText
                    };

                    expenseBillInput = ExpenseBillInputPage;
                    expenseBillInput.Title = Language.GetTextById(122, "Bill");
                    AccountingInputPage.Title = Language.GetTextById(123, "Accounting");

                    expenseBillInput.ActionToContinue = ContinueFromInitialInput;
                    AccountingInputPage.ActionToContinue = ContinueFromInitialInput;

                    // The calling thread blocks on the event until both Init calls have finished
                    // or one has thrown, because the finally block signals only after the awaited
                    // work ends; exceptions are swallowed so the wait always ends.
                    AutoResetEvent autoResetEvent = new AutoResetEvent(false);
                    Thread thread = new Thread(async () =>
                    {
                        try
                        {
                            await expenseBillInput.Init(null, null, HandlePageLoadingError);
                            await AccountingInputPage.Init(AccountingType, null, HandlePageLoadingError);
                        }
                        catch
                        {
                        }
                        finally
                        {
                            autoResetEvent.Set();
                        }
                    });
                    thread.Start();
                    autoResetEvent.WaitOne();

                    // Tab icons are set only on iOS.
                    if ("iOS" == Device.RuntimePlatform)
                    {
                        expenseBillInput.IconImageSource = "spesegrey.png";
                        AccountingInputPage.IconImageSource = "kontierung.png";
                    }

                    tabbedPage.Children.Add(expenseBillInput);
                    tabbedPage.Children.Add(AccountingInputPage);
                }
                else
                {
                    expenseBillInput.ResetValues();
                    AccountingInputPage.ResetValues();
                }

                tabbedPage.CurrentPage = tabbedPage.Children[0];
                return tabbedPage;
            }
        }

        /// <summary>
        /// Creates a bill page that knows its position; its continue action copies the page values
        /// into the bill data, rebuilds the rows and total, refreshes the display page and saves.
        /// </summary>
        protected override ExpenseBillInputPage CreateExpenseBillPage(int index)
        {
            ExpenseBillInputPage expenseInputPage = new ExpenseBillInputPage() { Title = Language.GetTextById(178, "Beleg erfassen"), Index = index };

            // Same delete rule as the display page: the user's delete right or an expense that is
            // not checked out.
            if (SessionHandling.Instance.LoggedOnUser.HasRightToDeleteExpenseAtNORTAFEN || !IsCheckedOut)
            {
                expenseInputPage.DeleteItem = new ToolbarItem() { IconImageSource = "delete_white.png" };
                expenseInputPage.DeleteItem.Clicked += delegate (object sender, EventArgs args)
                {
                    expenseInputPage.DeleteItem.IsEnabled = false;
                    Delete(expenseInputPage);
                };
            }

            expenseInputPage.ActionToContinue = delegate (SimpleInputPage page)
                {
                    WriteIntoBillsData(expenseInputPage);
                    RefreshBillsAsListElements();
                    if (displayPage != null)
                    {
                        displayPage.ListItems = billsAsListElements;
                    }

                    SaveData(expenseInputPage);
                };

            return expenseInputPage;
        }

        /// <summary>
        /// Saves the record through the middleware, then leaves the page. A checked-out record not
        /// yet marked changed is compared with originalItem and the image state, and it is sent
        /// only when something changed; a record that is not checked out is always sent. The save
        /// flags are set at the start and cleared at the end.
        /// </summary>
        public override async void SaveData(Page page)
        {
            if (page is InputPage workingInputPage)
            {
                workingInputPage.IsWorking = true;
            }
            isSaveInProgress = true;
            // Clearing PoppedAction stops the unlock that leaving a checked-out page would
            // otherwise run.
            if (displayPage != null) displayPage.PoppedAction = null;

            // A new outer list that holds the same inner field lists as expenseBillsData.
            List<List<DisplayfieldModel>> expenseBills = new List<List<DisplayfieldModel>>();
            foreach (List<DisplayfieldModel> expenseBill in expenseBillsData)
            {
                expenseBills.Add(expenseBill);
            }

            if (accountingInputPage != null)
            {
                accountingData = accountingInputPage.Values;
            }

            if (accountingData == null)
            {
                accountingData = new List<DisplayfieldModel>();
            }

            ExpenseItem itemToSave = new ExpenseItem()
            {
                ExpenseBills = expenseBills,
                Accounting = accountingData,
                IsCheckedOut = IsCheckedOut,
                LastChanged = DateTime.Now,
                StatusDescription = SubtitleLineTwo,
                HasChangedFromNORTAFEN = true
            };
            bool shouldShowAlert = false;
            // The alert after leaving is shown only when this call is the one that first detects a
            // change.
            if (IsCheckedOut && !HasDataChanged)
            {
                HasDataChanged = HaveImagesChanged || itemToSave.HasDataChanged(originalItem);
                shouldShowAlert = HasDataChanged;
            }

            if ((!IsCheckedOut) || HasDataChanged)
            {
                if (displayPage != null) displayPage.PoppedAction = null;
                try
                {
                    var requestBody = new ExpenseRequestModel
                    {
                        Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                        User = SessionHandling.Instance.LoggedOnUser.UserEMail,
                        Id = RefundId,
                        ReturnAsJson = true,
                        Item = itemToSave
                    };

                    requestBody.Item.Accounting = accountingData;

                    (var responseModel, var responseStatus) = await MiddlewareRequest.PostToMiddleware<ExpenseResponseModel>("expense/Expense", requestBody, true);

                    if (responseStatus == HttpStatusCode.OK)
                    {
                        // The id returned by the server replaces RefundId before pictures are
                        // saved, so a new record gets its id on its first save.
                        RefundId = responseModel.Id;
                        await SavePicture();
                    }
                    else
                    {
                        throw new Exception(string.Format("Failed middleware post request {0} [{1}]", "expense/Expense", responseStatus));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);

                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(
                        page,
                        new Message()
                        {
                            Title = "Fehler",
                            TitleId = 25,

                            Text = "Der Beleg konnte nicht gespeichert werden",
                            TextId = 121,

                            ConfirmText = "OK",
                            ConfirmTextId = 24
                        }
                    );
                }
            }

            // The page's parent must be set: a NavigationPage parent means an edit page, which is
            // popped; a TabbedPage inside a NavigationPage means the initial input, which is
            // replaced by the detail page.
            Element parent = page.Parent;

            if (parent is NavigationPage navigationPage)
            {
                Device.BeginInvokeOnMainThread(async delegate ()
                {
                    await navigationPage.PopAsync();
                    if (shouldShowAlert)
                    {
                        DependencyService.Get<IToast>().LongAlert(Language.GetTextById(420, "Der Spesenbeleg wurde am mobilen Endgerät gespeichert. Er muss noch an NORTAFEN übertragen werden!"));
                    }
                });
            }
            else
            {
                parent = page.Parent;
                if (parent is TabbedPage tabbedPage)
                {
                    parent = tabbedPage.Parent;
                    if (parent is NavigationPage navigationPageOfTabbedPage)
                    {
                        Device.BeginInvokeOnMainThread(async delegate ()
                        {
                            // The detail page is pushed before the tabbed page is removed, so the
                            // stack is not left without the record's page.
                            await navigationPageOfTabbedPage.PushAsync(DisplayPage);
                            navigationPageOfTabbedPage.Navigation.RemovePage(tabbedPage);
                            DependencyService.Get<IToast>().ShortAlert(Language.GetTextById(124, "Der Beleg wurde als Entwurf gespeichert. Er muss noch an NORTAFEN übertragen werden!"));
                        });
                    }
                }
            }

            if (page is InputPage inputPage)
            {
                inputPage.IsWorking = false;
            }

            isSaveInProgress = false;
        }

        /// <summary>
        /// Runs when either initial tab continues: it takes the accounting values and the bill
        /// tab's values, rebuilds the rows and texts, and saves with the accounting page so
        /// SaveData sees the tabbed parent and swaps in the detail page. It reads the
        /// accountingInputPage field, which must already hold the accounting page.
        /// </summary>
        private void ContinueFromInitialInput(Page page)
        {
            accountingData = accountingInputPage.Values;
            accountingInputPage.DataArray = accountingData;

            WriteIntoBillsData(expenseBillInput);
            RefreshBillsAsListElements();
            if (displayPage != null)
            {
                displayPage.ListItems = billsAsListElements;
            }

            RefreshAccounting();

            SaveData(accountingInputPage);

            // From now on, continuing from the bill tab only writes that bill and saves it instead
            // of repeating the initial accounting flow.
            expenseBillInput.ActionToContinue = delegate (SimpleInputPage p)
            {
                WriteIntoBillsData(expenseBillInput);
                RefreshBillsAsListElements();
                if (displayPage != null)
                {
                    displayPage.ListItems = billsAsListElements;
                }

                SaveData(expenseBillInput);
            };
        }
        #endregion

        #region Messages and dialogs
        /// <summary>
        /// Shows the details-loading error on the current detail page and enables the buttons
        /// again; it does nothing when no user is logged on, and autoTranslationButtons must
        /// already exist.
        /// </summary>
        private void HandleNewItemPageLoadingError(Exception ex)
        {
            if (SessionHandling.Instance.LoggedOnUser != null)
            {
                if (Application.Current.MainPage is MasterDetailPage masterDetailPage)
                {
                    if (masterDetailPage.Detail is NavigationPage navigationPage)
                    {
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(
                            navigationPage.CurrentPage,
                            new Message()
                            {
                                Title = "Fehler",
                                TitleId = 25,

                                Text = "Spesendetails konnten nicht befüllt werden.",
                                TextId = 213,

                                ConfirmText = "OK",
                                ConfirmTextId = 24
                            });
                    }
                }

                foreach (AutoTranslationButton button in autoTranslationButtons)
                {
                    Device.BeginInvokeOnMainThread(delegate { button.IsEnabled = true; });
                }
            }
        }
        #endregion
    }
}
