/*
 * Builds the StandardListPage instances the staff app uses for its refund, travel-section,
 * meal-retrenchment and balance lists. Each factory method sets the page's title, minimum
 * middleware version and empty-list placeholder. It then assigns a LoadData delegate that fills
 * DataList and an ItemSelectedAction that the list view's ItemSelected handler calls whenever the
 * index is not -1. The refund and balance pages fetch their rows from the middleware using the
 * logged-on user's session, while the travel-section and retrenchment pages only render data
 * handed in by the caller. Refund rows pass through OnReceivedRefundLists, and a tapped refund is
 * loaded in detail and pushed onto the enclosing navigation page by RefundElementSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using StaffApp.Models;
using StaffApp.Models.Accounting;
using StaffApp.DataObjects;
using StaffApp.Models.Expense;
using StaffApp.Models.Refund;
using Xamarin.Forms;

namespace StaffApp
{
    /// <summary>
    /// Stateless factory: its only field is the read-only colour list, so every page it returns
    /// owns its own closures, element lists and selection wiring.
    /// </summary>
    public static class StandardListPageFactory
    {
        /// <summary>
        /// Balance images are allocated sequentially. Don't mess with the order.
        /// </summary>
        private static readonly IList<string> balanceColours = new List<string>
        {
            "balanceblue.png",
            "balancecarrot.png",
            "balancemagenta.png",
            "balancegreen.png",
            "balancelightblue.png",
            "balanceplum.png",
            "balancegrey.png",
            "balancedarkblue.png"
        };

        /// <summary>
        /// Creates the page listing the user's expense receipts and travels. The rows are only
        /// fetched when the page runs LoadData, which depends on the user's module rights and the
        /// middleware version.
        /// </summary>
        public static StandardListPage CreateRefundListPage()
        {
            var standardListPage = new StandardListPage()
            {
                Title = Language.GetTextById(229, "Meine Reisen/Spesenbelege"),
                MinimumMiddleWareVersion = new Version(1, 18, 0),
                EmptyPlaceholder = new Com.Sage.AllaRix.Reusable.BusinessObjects.PlaceholderItem()
                {
                    Image = EmptyListPictureProvider.GetPicture(),
                    Text = "Sie haben noch keine Reisen oder Spesenbelege.",
                    TextId = 230
                }
            };

            // Local helper that adds the travel list to the receipts already collected in
            // receivedLists, so expense and travel rows are shown as one list. On success it hands
            // the combined list to OnReceivedRefundLists; on any other status it reports an error
            // to the page and leaves DataList untouched.
            async Task LoadTravelList(UriParameter pars, List<ReceiptItemModel> receivedLists)
            {
                var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<ExpenseListResponseModel>("travel/TravelList", pars);

                if (responseStatus == HttpStatusCode.OK)
                {
                    receivedLists.AddRange(responseModel.Receipts);
                    // The same page instance captured by the factory is passed on, so the
                    // resulting rows and selection action are set on the page this method returns.
                    OnReceivedRefundLists(receivedLists, standardListPage);
                }
                else
                {
                    standardListPage.ErrorReceivingDataAction(new Exception($"Failed middleware request travel/TravelList [{responseStatus}]"));
                }
            }

            // LoadData runs the fetch inside a new Task and blocks on it with Wait; results reach
            // the page through OnReceivedRefundLists or ErrorReceivingDataAction, not through a
            // return value.
            standardListPage.LoadData = () =>
            {
                var loadTask = new Task(async () =>
                {
                    try
                    {
                        var pars = new UriParameter()
                        {
                            Session = SessionHandling.Instance.LoggedOnUser.UserSession
                        };

                        // One shared accumulator, so when both endpoints are called the expense
                        // receipts come first and the travel receipts are appended.
                        // OnReceivedRefundLists re-sorts them afterwards anyway.
                        var receivedLists = new List<ReceiptItemModel>();
                        // Either expense right (show_expense or SabreExpense) selects the
                        // expense-first path. Users with neither right go straight to the travel
                        // list on the else branch.
                        if (SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(Com.Sage.AllaRix.Reusable.SessionManagement.Models.User.Rights.show_expense) ||
                            SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(Com.Sage.AllaRix.Reusable.SessionManagement.Models.User.Rights.SabreExpense))
                        {
                            var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<ExpenseListResponseModel>("expense/ExpenseList", pars);

                            if (responseStatus == HttpStatusCode.OK)
                            {
                                receivedLists.AddRange(responseModel.Receipts);

                                // The travel list is only added to expenses when the middleware is
                                // at least 2.4.0 and the user holds the travel or SabreTravel
                                // right. Otherwise the expense receipts alone are shown.
                                if (MiddlewareRequest.CheckIfMiddlewareVersionIsAtLeast(new Version(2, 4, 0)) &&
                                    (SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(Com.Sage.AllaRix.Reusable.SessionManagement.Models.User.Rights.travel) ||
                                     SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(Com.Sage.AllaRix.Reusable.SessionManagement.Models.User.Rights.SabreTravel)))
                                {
                                    await LoadTravelList(pars, receivedLists);
                                }
                                else
                                {
                                    // With no travel data to add, the expense receipts are
                                    // published right away. This keeps both branches ending in
                                    // exactly one call to OnReceivedRefundLists.
                                    OnReceivedRefundLists(receivedLists, standardListPage);
                                }
                            }
                            else
                            {
                                Logger.Error($"failed middleware request expense/ExpenseList [{responseStatus}]");
                                // A non-OK expense response ends the load here: the travel list is
                                // not requested, even if the user has travel rights.
                                standardListPage.ErrorReceivingDataAction(new Exception($"failed middleware request expense/ExpenseList[{responseStatus}]"));
                            }
                        }
                        else
                        {
                            // Users without expense rights still get the travel list. No version
                            // or travel-right check is made on this path.
                            await LoadTravelList(pars, receivedLists);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Debug(e.Message);
                    }
                });
                loadTask.Start();
                loadTask.Wait();
            };
            // Refund rows use the subtitle, the right-hand subtitle and the second subtitle line,
            // so all three slots are switched on for the list view.
            standardListPage.StandardListView.HasSubtitle = true;
            standardListPage.StandardListView.HasInfoToTheRightSubtitle = true;
            standardListPage.StandardListView.HasSubtitleLineTwo = true;
            standardListPage.StandardListView.ItemSelected += (sender, e) =>
            {
                // An index of -1 is ignored, so a deselection does not invoke ItemSelectedAction.
                if (e.SelectedItemIndex != -1)
                {
                    standardListPage.ItemSelectedAction?.Invoke(e.SelectedItemIndex);
                }
            };
            return standardListPage;
        }

        /// <summary>
        /// Crates a StandardListPage view that displays the list of TravelSectionModels.
        /// </summary>
        public static StandardListPage CreateTravelSectionListPage(List<TravelSectionModel> data, Action<int> OnItemSelectedAction)
        {
            var standardListPage = new StandardListPage
            {
                Title = Language.GetTextById(189, "Reiseabschnitte"),
                MinimumMiddleWareVersion = new Version(1, 18, 0),
                EmptyPlaceholder = new Com.Sage.AllaRix.Reusable.BusinessObjects.PlaceholderItem() { Image = EmptyListPictureProvider.GetPicture() }
            };
            standardListPage.LoadData = () =>
            {
                // LoadData rebuilds the whole row list from data on every call instead of
                // appending, so reloading never duplicates rows.
                List<StandardListElement> segments = new List<StandardListElement>();
                foreach (TravelSectionModel section in data)
                {
                    var subLineOne = section.BeginDate + " " + section.BeginTime;
                    // The second subtitle line shows the section's time span. For example, begin
                    // D1 T1 with end D2 T2 gives "D1 T1 - D2 T2". If either end value is empty it
                    // becomes "D1 T1 - " followed by the localized text 188.
                    var subLineTwo = (!string.IsNullOrEmpty(section.EndDate) && !string.IsNullOrEmpty(section.EndTime)) ? subLineOne + " - " + section.EndDate + " " + section.EndTime : subLineOne + " - " + Language.GetTextById(188, "offen");

                    var standardListElement = new StandardListElement()
                    {
                        ImageSource = "abschnitt_large.png"
                    };
                    // Title fallback without a destination: purpose first, then country
                    // description, then the localized text 181. The time span then takes the
                    // single subtitle slot.
                    if (string.IsNullOrEmpty(section.Destination))
                    {
                        standardListElement.Title = string.IsNullOrEmpty(section.Purpose) ?
                            (string.IsNullOrEmpty(section.CountryDescription) ? Language.GetTextById(181, "Reiseabschnitt") : section.CountryDescription) : section.Purpose;
                        standardListElement.Subtitle = subLineTwo;
                    }
                    else
                    {
                        standardListElement.Title = section.Destination;
                        // With a destination as the title, the purpose (if present) moves into the
                        // first subtitle and the time span into line two. Without a purpose, the
                        // time span is the first subtitle.
                        if (string.IsNullOrEmpty(section.Purpose))
                        {
                            standardListElement.Subtitle = subLineTwo;
                        }
                        else
                        {
                            standardListElement.Subtitle = section.Purpose;
                            standardListElement.SubtitleLineTwo = subLineTwo;
                        }
                    }
                    segments.Add(standardListElement);
                }
                // The selection action is only assigned inside LoadData, so taps before the first
                // load do nothing because of the null-conditional invoke.
                standardListPage.ItemSelectedAction = (index) => OnItemSelectedAction(index);
                standardListPage.DataList = segments;
            };
            standardListPage.StandardListView.HasSubtitle = true;
            standardListPage.StandardListView.HasSubtitleLineTwo = true;
            standardListPage.StandardListView.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItemIndex != -1)
                {
                    standardListPage.ItemSelectedAction?.Invoke(e.SelectedItemIndex);
                }
            };
            return standardListPage;
        }
        
        /// <summary>
        /// Crates a StandardListPage view that displays the list of Travel sections.
        /// </summary>
        public static StandardListPage CreateTravelSectionListPage(List<List<DisplayfieldModel>> data, Action<int> OnItemSelectedAction, Action newItemAction = null)
        {
            // Default selection action when there is no add button; it is replaced below when the
            // button exists, so that it also disables the button.
            Action<int> itemSelectedAction = (index) => OnItemSelectedAction(index);
            var buttons = new List<AutoTranslationButton>();
            Action onAppearingAction = null;
            if (newItemAction != null)
            {
                var addElementButton = new AutoTranslationButton
                {
                    Text = "+NEU",
                    TextId = 47,
                    FontSize = 16,
                    FontAttributes = FontAttributes.Bold
                };
                // The button disables itself before starting the new-item action, and a tapped row
                // disables it too. It is only re-enabled by OnAppearingAction when the page
                // appears again, so it stays off while the follow-up page is open.
                addElementButton.Clicked += (o, s) =>
                {
                    addElementButton.IsEnabled = false;
                    newItemAction();
                };
                buttons.Add(addElementButton);
                onAppearingAction = () => addElementButton.IsEnabled = true;
                itemSelectedAction = (index) =>
                {
                    addElementButton.IsEnabled = false;
                    OnItemSelectedAction(index);
                };
            }

            var standardListPage = new StandardListPage
            {
                OnAppearingAction = onAppearingAction,
                Title = Language.GetTextById(189, "Reiseabschnitte"),
                MinimumMiddleWareVersion = new Version(1, 18, 0),
                EmptyPlaceholder = new Com.Sage.AllaRix.Reusable.BusinessObjects.PlaceholderItem() { Image = EmptyListPictureProvider.GetPicture() }
            };
            standardListPage.LoadData = () =>
            {
                List<StandardListElement> segments = new List<StandardListElement>();
                foreach (List<DisplayfieldModel> dataItem in data)
                {
                    // The tokens "ziel", "zweck" and "land" feed the same destination / purpose /
                    // country title fallback used in the TravelSectionModel overload.
                    string destination = DataObjects.Refund.GetDisplayedValue(dataItem, "ziel");
                    string purpose = DataObjects.Refund.GetDisplayedValue(dataItem, "zweck");
                    string country = DataObjects.Refund.GetDisplayedValue(dataItem, "land");
                    var subLineOne = DataObjects.Refund.GetDisplayedValue(dataItem, "datvon") + " " + DataObjects.Refund.GetDisplayedValue(dataItem, "zeitvon");
                    var datbis = DataObjects.Refund.GetDisplayedValue(dataItem, "datbis");
                    var zeitbis = DataObjects.Refund.GetDisplayedValue(dataItem, "zeitbis");
                    // As in the other overload, a missing end date or end time turns the second
                    // part of the span into the localized "open" text 188.
                    var subLineTwo = (!string.IsNullOrEmpty(datbis) && !string.IsNullOrEmpty(zeitbis)) ? subLineOne + " - " + datbis + " " + zeitbis : subLineOne + " - " + Language.GetTextById(188, "offen");


                    var standardListElement = new StandardListElement()
                    {
                        ImageSource = "abschnitt_large.png"
                    };
                    if (string.IsNullOrEmpty(destination))
                    {
                        standardListElement.Title = string.IsNullOrEmpty(purpose) ?
                            (string.IsNullOrEmpty(country) ? Language.GetTextById(181, "Reiseabschnitt") : country) : purpose;
                        standardListElement.Subtitle = subLineTwo;
                    }
                    else
                    {
                        standardListElement.Title = destination;
                        if (string.IsNullOrEmpty(purpose))
                        {
                            standardListElement.Subtitle = subLineTwo;
                        }
                        else
                        {
                            standardListElement.Subtitle = purpose;
                            standardListElement.SubtitleLineTwo = subLineTwo;
                        }
                    }
                    segments.Add(standardListElement);
                }
                // itemSelectedAction is the version chosen above, so with an add button every row
                // tap also disables that button.
                standardListPage.ItemSelectedAction = itemSelectedAction;
                standardListPage.DataList = segments;
            };
            standardListPage.StandardListView.HasSubtitle = true;
            standardListPage.StandardListView.HasSubtitleLineTwo = true;
            standardListPage.StandardListView.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItemIndex != -1)
                {
                    standardListPage.ItemSelectedAction?.Invoke(e.SelectedItemIndex);
                }
            };
            // ButtonList is only set when the add button exists, so pages without newItemAction
            // keep the page's default button list.
            if (buttons.Count > 0)
            {
                standardListPage.ButtonList = buttons;
            }

            return standardListPage;
        }
        
        /// <summary>
        /// LEGACY: Crates a StandardListPage view that displays the list of RetrenchmentModels.
        /// </summary>
        public static StandardListPage CreateRetrenchmentsListPage(List<RetrenchmentModel> data, Action<int> OnItemSelectedAction)
        {
            StandardListPage standardListPage = new StandardListPage
            {
                Title = Language.GetTextById(208, "Kürzungen"),
                MinimumMiddleWareVersion = new Version(1, 18, 0),
                EmptyPlaceholder = new Com.Sage.AllaRix.Reusable.BusinessObjects.PlaceholderItem()
                {
                    Image = EmptyListPictureProvider.GetPicture(),
                    Text = "Bisher keine Kürzungen erfasst",
                    TextId = 264
                }
            };
            standardListPage.LoadData = () =>
            {
                List<StandardListElement> retrenchments = new List<StandardListElement>();
                foreach (var item in data)
                {
                    // Builds the subtitle in a fixed order (breakfast, lunch, dinner) and puts ",
                    // " only between labels that are present. For example, Breakfast and Dinner
                    // set gives "BreakfastLabel, DinnerLabel". No meals set gives an empty
                    // subtitle.
                    string subLabel = "";
                    if (item.Breakfast)
                    {
                        subLabel = item.BreakfastLabel;
                    }
                    if (item.Lunch)
                    {
                        if (subLabel.Length > 0)
                        {
                            subLabel += ", ";
                        }
                        subLabel += item.LunchLabel;
                    }
                    if (item.Dinner)
                    {
                        if (subLabel.Length > 0)
                        {
                            subLabel += ", ";
                        }
                        subLabel += item.DinnerLabel;
                    }
                    var standardListElement = new StandardListElement()
                    {
                        ImageSource = "meal.png",
                        Title = item.Date,
                        Subtitle = subLabel
                    };
                    retrenchments.Add(standardListElement);
                }
                // The selection action checks that the row at the index is not null before calling
                // back with that same index.
                standardListPage.ItemSelectedAction = (index) =>
                {
                    var standardListElement = retrenchments[index];
                    if (standardListElement != null)
                    {
                        OnItemSelectedAction(index);
                    }
                };
                standardListPage.DataList = retrenchments;
            };
            standardListPage.StandardListView.HasSubtitle = true;
            // Retrenchment rows use a single subtitle line, so the second line is switched off.
            standardListPage.StandardListView.HasSubtitleLineTwo = false;
            standardListPage.StandardListView.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItemIndex != -1)
                {
                    standardListPage.ItemSelectedAction?.Invoke(e.SelectedItemIndex);
                }
            };
            return standardListPage;
        }
        
        /// <summary>
        /// Display-field version of the retrenchment list. Rows are sorted newest first by the
        /// timestamp that timeStampAction extracts from each item. Each row keeps OriginalIndex, so
        /// a selection still reports the item's position in data. The optional add button receives
        /// itself in newItemAction.
        /// </summary>
        public static StandardListPage CreateRetrenchmentsListPage(List<List<DisplayfieldModel>> data, Action<int> OnItemSelectedAction, Func<List<DisplayfieldModel>, long> timeStampAction = null, Action<AutoTranslationButton> newItemAction = null)
        {
            Action onAppearingAction = null, itemSelectedFirstAction = null;
            var buttons = new List<AutoTranslationButton>();
            if (newItemAction != null)
            {
                var addElementButton = new AutoTranslationButton
                {
                    Text = "+NEU",
                    TextId = 47,
                    FontSize = 16,
                    FontAttributes = FontAttributes.Bold
                };
                addElementButton.Clicked += (o, s) =>
                {
                    addElementButton.IsEnabled = false;
                    newItemAction(addElementButton);
                };
                buttons.Add(addElementButton);
                onAppearingAction = () => addElementButton.IsEnabled = true;
                // Unlike the travel overload, the button is disabled through a separate
                // pre-selection action that ItemSelectedAction runs before calling back.
                itemSelectedFirstAction = () => addElementButton.IsEnabled = false;
            }
            StandardListPage standardListPage = new StandardListPage
            {
                OnAppearingAction = onAppearingAction,
                Title = Language.GetTextById(208, "Kürzungen"),
                MinimumMiddleWareVersion = new Version(1, 18, 0),
                EmptyPlaceholder = new Com.Sage.AllaRix.Reusable.BusinessObjects.PlaceholderItem()
                {
                    Image = EmptyListPictureProvider.GetPicture(),
                    Text = "Bisher keine Kürzungen erfasst",
                    TextId = 264
                },
                ButtonList = buttons
            };
            standardListPage.LoadData = () =>
            {
                List<StandardListElement> retrenchments = new List<StandardListElement>();
                int i = 0;
                foreach (var item in data)
                {
                    string subLabel = "";
                    // Tokens are checked in this fixed order, so the labels always appear
                    // breakfast, lunch, dinner in the subtitle. AddLabel only appends a token's
                    // label when its value is "yes".
                    foreach (var tokenName in new[] { "kuerzfs", "kuerzmi", "kuerzab" })
                        subLabel = AddLabel(subLabel, item, tokenName);
                    var standardListElement = new TimeStampListElement()
                    {
                        ImageSource = "meal.png",
                        Title = DataObjects.Refund.GetDisplayedValue(item, "datum"),
                        Subtitle = subLabel,
                        TimeStamp = timeStampAction?.Invoke(item) ?? 0,
                        OriginalIndex = i
                    };
                    retrenchments.Add(standardListElement);
                    i++;
                }
                // The comparer compares t2 with t1 to sort in descending order. For example,
                // timestamps 100, 300 and 200 at data indexes 0, 1 and 2 are displayed as 300,
                // 200, 100.
                retrenchments.Sort((x, y) =>
                {
                    int result = 0;
                    if (x is TimeStampListElement t1 && y is TimeStampListElement t2 && t1.TimeStamp != 0 && t2.TimeStamp != 0)
                        result = t2.TimeStamp.CompareTo(t1.TimeStamp);
                    return result;
                });
                standardListPage.ItemSelectedAction = (index) =>
                {
                    itemSelectedFirstAction?.Invoke();
                    // The tapped index refers to the sorted list, so it is translated back through
                    // OriginalIndex. In the example above, tapping the first row calls
                    // OnItemSelectedAction(1).
                    if (retrenchments[index] is TimeStampListElement element)
                    {
                        OnItemSelectedAction(element.OriginalIndex);
                    }
                };
                standardListPage.DataList = retrenchments;
            };
            standardListPage.StandardListView.HasSubtitle = true;
            standardListPage.StandardListView.HasSubtitleLineTwo = false;
            standardListPage.StandardListView.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItemIndex != -1)
                {
                    standardListPage.ItemSelectedAction?.Invoke(e.SelectedItemIndex);
                }
            };
            if (buttons.Count > 0)
            {
                standardListPage.ButtonList = buttons;
            }
            return standardListPage;
        }

        /// <summary>
        /// Creates the page that lists the user's balances from the middleware. Each balance shows
        /// its text as the title and its value on the right, with a colour image taken in turn from
        /// balanceColours.
        /// </summary>
        public static StandardListPage CreateBalanceListPage()
        {
            var standardListPage = new StandardListPage()
            {
                Title = Language.GetTextById(332, "Meine Salden"),
                MinimumMiddleWareVersion = new Version(2, 11, 10),
                EmptyPlaceholder = new Com.Sage.AllaRix.Reusable.BusinessObjects.PlaceholderItem()
                {
                    Image = EmptyListPictureProvider.GetPicture(),
                    Text = "Es wurden keine Salden für Sie definiert.",
                    TextId = 335
                }
            };

            // Turns the balance response into list rows. A null Balances collection leaves
            // DataList unchanged, and any exception while building the rows is logged and reported
            // to the page.
            void ProcessData(BalancesResponseModel model)
            {
                try
                {
                    if (model.Balances != null)
                    {
                        var balances = new List<StandardListElement>();
                        // The enumerator is advanced once so that Current is the first colour
                        // before the first row is built.
                        var colourEnumerator = balanceColours.GetEnumerator();
                        colourEnumerator.MoveNext();
                        foreach (Balance balance in model.Balances)
                        {
                            balances.Add(new StandardListElement()
                            {
                                Title = balance.Text,
                                InfoToTheRight = balance.Value,
                                ImageSource = colourEnumerator.Current
                            });
                            // When the colours run out the enumerator restarts at the first one,
                            // so colours repeat in a cycle of eight. For example, ten balances use
                            // colours 1 to 8 and then 1 and 2 again.
                            if (!colourEnumerator.MoveNext())
                            {
                                colourEnumerator = balanceColours.GetEnumerator();
                                colourEnumerator.MoveNext();
                            }
                        }
                        standardListPage.DataList = balances;
                    }
                }
                catch (Exception e)
                {
                    Logger.Error("Error retrieving balances: " + e.Message);
                    standardListPage.ErrorReceivingDataAction(e);
                }
            }

            standardListPage.LoadData = () =>
            {
                var loadTask = new Task(async () =>
                {
                    try
                    {
                        UriParameter parameters = new UriParameter
                        {
                            Session = SessionHandling.Instance.LoggedOnUser.UserSession
                        };

                        var (response, responseStatus) = await MiddlewareRequest.GetFromMiddleware<BalancesResponseModel>("data/balances", parameters);

                        // Only OK is handled; every other status becomes an exception. The catch
                        // below logs it and passes it to the page's error action.
                        switch (responseStatus)
                        {
                            case HttpStatusCode.OK:
                                ProcessData(response);
                                break;
                            default:
                                throw new Exception($"Failed middleware post request {"data/balances"} [{responseStatus}]");
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                        standardListPage?.ErrorReceivingDataAction(e);
                    }
                });
                loadTask.Start();
                loadTask.Wait();
            };

            // Balance rows use the right-hand info slot for the value, so it is the only extra
            // slot switched on.
            standardListPage.StandardListView.HasInfoToTheRightSubtitle = true;
            return standardListPage;
        }

        /// <summary>
        /// Appends the label of the field tokenName to subtitle when that field's Value equals
        /// tokenValue, and otherwise returns subtitle unchanged. The label is taken from LabelText,
        /// then DisplayValue, and finally the value of the field tokenName + "_besch". The
        /// delimiter is only added when subtitle is not empty. For example, "A" plus a matching
        /// field labelled "B" gives "A, B", and "" gives "B".
        /// </summary>
        static private string AddLabel(string subtitle, List<DisplayfieldModel> dataItem, string tokenName, string tokenValue = "yes", string delimiter = ", ")
        {
            var ficoTextElement = DataObjects.Refund.FindModel(dataItem, tokenName);
            var label = string.IsNullOrEmpty(ficoTextElement.LabelText) ? ficoTextElement.DisplayValue : ficoTextElement.LabelText;
            if (string.IsNullOrEmpty(label)) // if it's missing, just display the Id
                label = DataObjects.Refund.GetValue(dataItem, tokenName + "_besch");
            // The value comparison is case-sensitive and exact: only a Value equal to tokenValue
            // ("yes" by default) adds the label.
            return tokenValue == ficoTextElement?.Value ? (!string.IsNullOrEmpty(subtitle) ? subtitle + delimiter + label : subtitle + label) : subtitle;
        }

        /// <summary>
        /// Publishes the refund rows to the page and sets up their selection. Failures are reported
        /// through ErrorAction, not ErrorReceivingDataAction.
        /// </summary>
        private static void OnReceivedRefundLists(List<ReceiptItemModel> list, StandardListPage page)
        {
            try
            {
                var receipts = new List<StandardListElement>();
                // Locked receipts are left out of the list entirely, so they cannot be shown or
                // selected.
                foreach (ReceiptItemModel receipt in list)
                    if (!receipt.IsLocked)
                        receipts.Add(new RefundDisplayListElement(receipt));
                // Every element added above is a RefundDisplayListElement, so the cast holds. Rows
                // are ordered by SortDate, newest first.
                receipts = receipts.OrderByDescending(x => ((RefundDisplayListElement)x).SortDate).ToList();

                page.DataList = receipts;
                // The action indexes into the sorted receipts list, which is the same list given
                // to DataList, so a tapped index matches its row.
                page.ItemSelectedAction = (index) =>
                {
                    if (receipts[index] is RefundDisplayListElement elem)
                    {
                        RefundElementSelected(elem.RefundId, page);
                    }
                    // The row is deselected right after the detail request is started. Because
                    // RefundElementSelected is async void, this does not wait for that request to
                    // finish.
                    page.DeselectChosenElement();
                };
            }
            catch (Exception e)
            {
                Logger.Error(e);
                page.ErrorAction(e);
            }
        }

        /// <summary>
        /// Loads one receipt's details by its bill number and shows them on a read-only page. Any
        /// failure, including a non-OK status, is logged and reported to the page's
        /// ErrorReceivingDataAction.
        /// </summary>
        static private async void RefundElementSelected(string refundId, StandardListPage page)
        {
            Dictionary<string, string> di = new Dictionary<string, string>() { { "session", SessionHandling.Instance.LoggedOnUser.UserSession }, { "billNr", refundId } };

            try
            {
                var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<RefundModel>("expense/ExpenseDetail", new RefundUriParameterModel
                {
                    Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                    BillNumber = refundId
                });

                if (responseStatus == HttpStatusCode.OK)
                {
                    // The accounting type "Spesen" selects the read-only refund view, and every
                    // other type selects the read-only travel view.
                    var refundItem = (responseModel.Accounting.Type == "Spesen") ?
                        (ReadOnlyRefund)new ReadOnlyRefund() :
                        (ReadOnlyRefund)new ReadOnlyTravel();

                    if (refundItem != null)
                    {
                        refundItem.FillData(responseModel);

                        // The page push is done on the UI thread, since this method continues
                        // after an await that may resume elsewhere.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // The detail page is pushed on the list page's own NavigationPage, or,
                            // when the list sits in a TabbedPage, on the NavigationPage around
                            // that tab container. With any other parent nothing is shown.
                            if (page.Parent is NavigationPage navigationPage)
                            {
                                navigationPage.PushAsync(refundItem.DisplayPage);
                            }
                            else if (page.Parent is TabbedPage tabbedPage && tabbedPage.Parent is NavigationPage tabNavigationPage)
                            {
                                tabNavigationPage.PushAsync(refundItem.DisplayPage);
                            }
                        });
                    }
                }
                else
                {
                    throw new Exception($"Failed middleware post request {"expense/ExpenseDetail"} [{responseStatus}]");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                page?.ErrorReceivingDataAction(e);
            }
        }
    }
}
