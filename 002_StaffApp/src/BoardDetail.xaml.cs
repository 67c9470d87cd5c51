/*
 * Builds the staff board page: it shows the logged-on user's name, offers a create menu whose
 * entries depend on the user's module rights, and keeps a to-do list that is rebuilt after open
 * expense and travel refunds load. The constructor wires the controls, the activity recording
 * controller and a language-reload handler, then calls UpdateTexts, which both relabels the page
 * and fills the create menu. Expense and travel entries open their input pages only after
 * AreBackendVersionsOk confirms the three backends are new enough. AddRefundItems loads refunds
 * through LoadOpenRefunds, sorts them newest first and hands them to RecreateToDoView on the main
 * thread. lastSelectedListIndex is shared state: it is set to -1 before navigating away and
 * decides whether a rebuilt list scrolls back.
 */
using Acr.UserDialogs;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using static Com.Sage.AllaRix.Reusable.SessionManagement.Models.User;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using StaffApp.ActivityRecording;
using StaffApp.Constants;
using StaffApp.DataObjects;
using StaffApp.Exceptions;
using StaffApp.Models.Expense;
using StaffApp.Models.Refund;
using StaffApp.Payslip;
using StaffApp.TimeBooking.Controller;
using StaffApp.TimeBooking.Model;
using StaffApp.TimeBooking.View;
using StaffApp.ToDo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace StaffApp
{
    public partial class BoardDetail : RefreshingPage
    {
        /// <summary>
        /// Holds to-do and refund entries. RecreateToDoView replaces this view with a new instance
        /// instead of refreshing it, so any reference to an older instance goes stale after each
        /// reload.
        /// </summary>
        public StandardListView ToDoView { get; set; }
        /// <summary>
        /// Bound from XAML through BindingContext = this. The command can always execute and passes
        /// the work to the activity recording controller.
        /// </summary>
        public ICommand ActivityRecordingStartStopCommand { get; private set; }

        private PaySlipProvider paySlipProvider = null;
        /// <summary>
        /// Stays null in the code here; UpdateTexts retitles it only when it has been set.
        /// </summary>
        private DocumentProvider timeAttestRequestProvider = null;
        /// <summary>
        /// The same instance is passed to the activity recording controller and to both time
        /// overlays, so all three work against one controller object.
        /// </summary>
        private readonly TimeBookingController TimeBookingController = new TimeBookingController();
        private readonly LoadingOverlay mainOverlay = new LoadingOverlay("");
        /// <summary>
        /// Owns the to-do list data. RecreateToDoView binds its List, and AddRefundItems replaces
        /// its Refunds.
        /// </summary>
        private readonly ToDoViewManager ToDoManager = new ToDoViewManager();
        /// <summary>
        /// Index of the list entry to scroll back to after the list is rebuilt. -1, or any value
        /// outside the list, means no scroll.
        /// </summary>
        private int lastSelectedListIndex = 0;
        /// <summary>
        /// Rebuilt by UpdateTexts and filled through AddToInternalActionSheetConfig. It stays null
        /// if the user has no right besides BOARD.
        /// </summary>
        private ActionSheetConfig actionSheetConfig;

        private TimeBookingButtonAction PrimaryTimeBookingAction;
        private TimeBookingButtonAction SecondaryTimeBookingAction;

        /// <summary>
        /// Created in the constructor after InitializeComponent, because it needs references to the
        /// named XAML elements.
        /// </summary>
        private readonly ActivityRecordingController activityRecording;

        public BoardDetail()
        {
            // Keeps the page content inside the iOS safe area.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            // The lambda reads activityRecording when the command runs, not when it is created.
            // The assignment later in this constructor is therefore in place before any tap can
            // execute it.
            ActivityRecordingStartStopCommand = new Command(
                execute: () =>
                {
                    // Clearing the index stops the list from scrolling back to an old selection
                    // when it is next rebuilt.
                    lastSelectedListIndex = -1;
                    activityRecording.StartStop();
                },
                canExecute: () => true
            );
            // Set before InitializeComponent so that the XAML bindings, such as the start/stop
            // command, resolve against this page.
            BindingContext = this;
            // Named elements such as Name, CreateButton, MainLayout and the ActivityRecording
            // controls are usable only after this call, so everything below depends on it.
            InitializeComponent();
            InitializeTimeOverlays();
            RecreateToDoView();
            Name.Text = SessionHandling.Instance?.LoggedOnUser?.UserName;
            // Hidden by default. UpdateTexts shows it again as soon as it adds any create option.
            CreateButton.IsVisible = false;
            // Starts in the disabled state and shares this page's booking controller and display
            // elements.
            activityRecording = new ActivityRecordingController
            {
                BoardDetailPage = this,
                ActivityRecordingStack = ActivityRecordingStack,
                ActivityRecordingTitle = ActivityRecordingTitle,
                ActivityRecordingSubTitle = ActivityRecordingSubTitle,
                ActivityRecordingImage = ActivityRecordingImage,
                State = new ActivityRecordingFeatureDisabled(),
                TimeBookingController = TimeBookingController
            };
            // Runs after activityRecording and CreateButton are set up, because it may switch
            // CreateButton on.
            UpdateTexts();
            // Relabels the page whenever a language is loaded later.
            Language.Loaded += OnLanguageLoaded;
        }

        /// <summary>
        /// The text update is posted to the main thread, so control properties change there
        /// whichever thread raises the event.
        /// </summary>
        public void OnLanguageLoaded(object sender, EventArgs e)
        {
            // Updating GUI
            Device.BeginInvokeOnMainThread(() => UpdateTexts());
        }

        private void UpdateTexts()
        {
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, Language.GetTextById(71, "Zurück"));
            // The fallback is empty, so when no translation exists the title stays as it was.
            var title = Language.GetTextById(7, "");
            if (!string.IsNullOrEmpty(title))
            {
                Title = title;
            }

            FirstLabel.Text = $"{Language.GetTextById(333, "Beruf")} :";
            SecondLabel.Text = $"{Language.GetTextById(334, "Eintrittsdatum")} :";

            // Except removes BOARD from the rights, and the menu is built only when anything
            // remains. Example: rights {BOARD} leave nothing, so there is no menu and CreateButton
            // stays hidden. Rights {BOARD, absence} leave absence and give a menu with one absence
            // entry.
            if (SessionHandling.Instance?.LoggedOnUser != null && SessionHandling.Instance.LoggedOnUser.ModuleRights.Except(new List<Rights> { Rights.BOARD }).Any())
            {
                actionSheetConfig = new ActionSheetConfig()
                {
                    Title = Language.GetTextById(56, "Erstellen"),
                    Cancel = new ActionSheetOption(Language.GetTextById(48, "Abbrechen"))
                };

                // The expense entry needs both the show_expense and the travel right.
                if (SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(Rights.show_expense) && SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(Rights.travel))
                {
                    AddToInternalActionSheetConfig(Language.GetTextById(50, "Spesenbeleg"), () =>
                    {
                        // The version check runs when the user picks the entry, not when the menu
                        // is built. On failure a message is shown and the page does not change.
                        if (AreBackendVersionsOk(new Version(2019, 6, 0), new Version(11, 6, 0), new Version(2, 0, 0)))
                        {
                            // The page is about to be left, so no scroll-back is wanted when the
                            // list is rebuilt.
                            lastSelectedListIndex = -1;
                            var provider = new Expense();
                            ChangeToPage(provider.InitialInputPage);
                        }
                    }, "expense_receipt_small.png");
                    CreateButton.IsVisible = true;
                }

                if (SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(Rights.travel) && SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(Rights.travel))
                {
                    AddToInternalActionSheetConfig(Language.GetTextById(54, "Reise"), () =>
                    {
                        // Travel needs a newer middleware than expenses (2.4.0 against 2.0.0), and
                        // the same NORTAFEN and Progress minimums.
                        if (AreBackendVersionsOk(new Version(2019, 6, 0), new Version(11, 6, 0), new Version(2, 4, 0)))
                        {
                            lastSelectedListIndex = -1;
                            var provider = new Travel();
                            ChangeToPage(provider.InitialInputPage);
                        }
                    }, "travel_receipt_small.png");
                    CreateButton.IsVisible = true;
                }

                if (SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(Rights.absence))
                {
                    AddToInternalActionSheetConfig(Language.GetTextById(51, "Abwesenheitsantrag"), () =>
                    {
                        {
                            ChangeToPage(new AbsencePage());
                        }
                    }, "absence_small.png");
                    CreateButton.IsVisible = true;
                }

                if (SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(Rights.illness))
                {
                    AddToInternalActionSheetConfig(Language.GetTextById(52, "Krankbuchung"), () =>
                    {
                        ChangeToPage(new SickNoteCreationPage());
                    }, "sick_small.png");
                    CreateButton.IsVisible = true;
                }
            }
            // Each overlay gets the shared booking controller and its translated labels, so a
            // language change relabels the overlays too.
            TimeOverlayArrive.Set(TimeBookingController, Language.GetTextById(321, "Kommen um:"), Language.GetTextById(114, "Bestätigen"), "", Language.GetTextById(113, "Kommen"), Language.GetTextById(48, "Abbrechen"), Language.GetTextById(115, "Grund"));
            TimeOverlayLeave.Set(TimeBookingController, Language.GetTextById(322, "Gehen um:"), Language.GetTextById(114, "Bestätigen"), "", Language.GetTextById(112, "Gehen"), Language.GetTextById(48, "Abbrechen"), Language.GetTextById(115, "Grund"));
            // The provider may not exist yet; its title is refreshed only when it does.
            if (timeAttestRequestProvider != null)
            {
                timeAttestRequestProvider.Title = Language.GetTextById(388, "Zeitnachweis");
            }
        }

        /// <summary>
        /// A method to check if the versions of the two backends are right for the given front-end-action.
        /// An action can call this method to check if all backends fits his current version.
        /// Here is this method used to check if we can open the pages for expenses and travels
        /// </summary>
        /// <param name="nortafenVersion">The needed version of provider.nortafen</param>
        /// <param name="progressVersion">The needed version of the RecTimeMobileProgress</param>
        /// <param name="middlewareVersion">The needed version of the NORTAFENMiddleware</param>
        /// <returns>True if all backends are at least at the given version, false otherwise.</returns>
        private bool AreBackendVersionsOk(Version nortafenVersion, Version progressVersion, Version middlewareVersion)
        {
            //First decide which version-check passed
            var nortafenCheck = MiddlewareRequest.CheckIfNORTAFENVersionIsAtLeast(nortafenVersion);
            var progressCheck = MiddlewareRequest.CheckIfProgressVersionIsAtLeast(progressVersion);
            // All three checks run before any branch, and the branches go from most failures to
            // fewest, so the first match names exactly the failing backends. Example: NORTAFEN and
            // middleware too old, Progress new enough. The all-three test is false and the next
            // test matches. Message 203 then gets the NORTAFEN version as parameter 1 and the
            // middleware version as parameter 2, and false is returned.
            var middlewareCheck = MiddlewareRequest.CheckIfMiddlewareVersionIsAtLeast(middlewareVersion);

            //if none worked
            if (!nortafenCheck && !progressCheck && !middlewareCheck)
            {
                //all failed, update message to include all information.
                Language.UpdateParameterForTranslation(205, 1, nortafenVersion.ToString());
                Language.UpdateParameterForTranslation(205, 2, progressVersion.ToString());
                Language.UpdateParameterForTranslation(205, 3, middlewareVersion.ToString());
                // The parameters are set on the translation before the message is built, so the
                // shown text fills {$1} to {$3} with the required versions.
                Message message = new Message { Title = "Fehler", TitleId = 25, Text = "Dieses Feature benötigt mindestens NORTAFEN-Version {$1}, Progress-Version {$2} und Middleware-Version {$3}. Bitte wenden Sie sich an Ihren Systemadministrator.", TextId = 205, ConfirmText = "OK", ConfirmTextId = 24 };
                ShowInvalidVersionErrorMessage(message);
                return false;
            }
            //if nortafen and middleware failed
            else if (!nortafenCheck && !middlewareCheck)
            {
                //update message to include both versions
                Language.UpdateParameterForTranslation(203, 1, nortafenVersion.ToString());
                Language.UpdateParameterForTranslation(203, 2, middlewareVersion.ToString());
                Message message = new Message { Title = "Fehler", TitleId = 25, Text = "Dieses Feature benötigt mindestens NORTAFEN-Version {$1} und Middleware-Version {$2}. Bitte wenden Sie sich an Ihren Systemadministrator.", TextId = 203, ConfirmText = "OK", ConfirmTextId = 24 };
                ShowInvalidVersionErrorMessage(message);
                return false;
            }
            //if progress and middleware failed
            else if (!progressCheck && !middlewareCheck)
            {
                //update message to include both versions
                Language.UpdateParameterForTranslation(204, 1, progressVersion.ToString());
                Language.UpdateParameterForTranslation(204, 2, middlewareVersion.ToString());
                Message message = new Message { Title = "Fehler", TitleId = 25, Text = "Dieses Feature benötigt mindestens Progress-Version {$1} und Middleware-Version {$2}. Bitte wenden Sie sich an Ihren Systemadministrator.", TextId = 204, ConfirmText = "OK", ConfirmTextId = 24 };
                ShowInvalidVersionErrorMessage(message);
                return false;
            }
            //if nortafen and progress failed
            else if (!nortafenCheck && !progressCheck)
            {
                //update message to include both versions
                Language.UpdateParameterForTranslation(159, 1, nortafenVersion.ToString());
                Language.UpdateParameterForTranslation(159, 2, progressVersion.ToString());
                Message message = new Message { Title = "Fehler", TitleId = 25, Text = "Dieses Feature benötigt mindestens NORTAFEN-Version {$1} und Progress-Version {$2}. Bitte wenden Sie sich an Ihren Systemadministrator.", TextId = 159, ConfirmText = "OK", ConfirmTextId = 24 };
                ShowInvalidVersionErrorMessage(message);
                return false;
            }
            //if only nortafen failed
            else if (!nortafenCheck)
            {
                //update message to include only necessary version
                Language.UpdateParameterForTranslation(163, 1, nortafenVersion.ToString());
                Message message = new Message { Title = "Fehler", TitleId = 25, Text = "Dieses Feature benötigt mindestens NORTAFEN-Version {$1}. Bitte wenden Sie sich an Ihren Systemadministrator.", TextId = 163, ConfirmText = "OK", ConfirmTextId = 24 };
                ShowInvalidVersionErrorMessage(message);
                return false;
            }
            //if only progress failed
            else if (!progressCheck)
            {
                //update message to include only necessary version
                Language.UpdateParameterForTranslation(164, 1, progressVersion.ToString());
                Message message = new Message { Title = "Fehler", TitleId = 25, Text = "Dieses Feature benötigt mindestens Progress-Version {$1}. Bitte wenden Sie sich an Ihren Systemadministrator.", TextId = 164, ConfirmText = "OK", ConfirmTextId = 24 };
                ShowInvalidVersionErrorMessage(message);
                return false;
            }
            //if only middleware failed
            else if (!middlewareCheck)
            {
                //update message to include only necessary version
                Language.UpdateParameterForTranslation(202, 1, middlewareVersion.ToString());
                // Each single-failure branch passes only one parameter. The final return true is
                // reached only when all three checks passed.
                Message message = new Message { Title = "Fehler", TitleId = 25, Text = "Dieses Feature benötigt mindestens Middleware-Version {$1}. Bitte wenden Sie sich an Ihren Systemadministrator.", TextId = 202, ConfirmText = "OK", ConfirmTextId = 24 };
                ShowInvalidVersionErrorMessage(message);
                return false;
            }
            //if all checks passed, then its ok to stay on this page
            return true;
        }

        /// <summary>
        /// Posts to the main thread so the check can be called from an action sheet callback. The
        /// display helper receives this page and the message.
        /// </summary>
        private void ShowInvalidVersionErrorMessage(Message message)
        {
            Device.BeginInvokeOnMainThread(() => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, message));
        }

        /// <summary>
        /// Builds a fresh list view on each call instead of reusing the old one, so the new item
        /// template and source take effect.
        /// </summary>
        private void RecreateToDoView()
        {
            var newToDoView = new StandardListView()
            {
                HasSubtitle = true,
                HasSubtitleLineTwo = true
            };
            // The handler is attached to each new instance; the replaced view is just removed from
            // the layout.
            newToDoView.ItemSelected += OnItemSelected;

            // The template and source are set on the main thread, possibly after the view has
            // already been placed in the layout.
            Device.BeginInvokeOnMainThread(() =>
            {
                newToDoView.InitItemTemplate();
                newToDoView.ItemsSource = ToDoManager.List;
            });

            int index = MainLayout.Children.IndexOf(ToDoView);
            if (index != -1)
            {
                // Removing and inserting at the same index keeps the list in its place among
                // MainLayout's other children.
                MainLayout.Children.Remove(ToDoView);
                ToDoView = newToDoView;
                MainLayout.Children.Insert(index, ToDoView);
                // The scroll is queued after the item source assignment above, so it works on the
                // new view with its items.
                Device.BeginInvokeOnMainThread(() =>
                    ScrollToLastSelectedItem());
            }
            else
            {
                ToDoView = newToDoView;
                MainLayout.Children.Add(ToDoView);
            }
        }

        /// <summary>
        /// Example: index 5 with 3 list entries does nothing, and so does the -1 set before
        /// navigation.
        /// </summary>
        private void ScrollToLastSelectedItem()
        {
            if (lastSelectedListIndex >= 0 && lastSelectedListIndex < ToDoManager.List.Count)
            {
                var element = ToDoManager.List[lastSelectedListIndex];
                ToDoView.ScrollTo(element, ScrollToPosition.Center, animated: false);
            }
        }

        /// <summary>
        /// Loads open refunds for the rights the user has, expenses before travels, into one list,
        /// then replaces the to-do refunds on the main thread.
        /// </summary>
        private async Task AddRefundItems()
        {
            try
            {
                var refundItems = new List<PageListElement>();

                // Computed up front. It decides only the travel step and does not depend on the
                // expense result.
                var shouldLoadTravels = SessionHandling.Instance?.LoggedOnUser != null &&
                                        SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(Rights.travel);

                if (SessionHandling.Instance?.LoggedOnUser != null &&
                    SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(Rights.show_expense))
                {

                    // LoadOpenRefunds appends the unlocked entries to refundItems itself and
                    // returns the receipt numbers split into unlocked and locked. Expense
                    // subtitles use BeginDate.
                    var (unlockedIds, lockedIds) = await LoadOpenRefunds(RefundType.expense,
                        entry => entry.BeginDate, refundItems);

                    // Any items returned here are added next to those that LoadOpenRefunds has
                    // already added.
                    var expenses = await LoadExpenseItems(unlockedIds, lockedIds);
                    if (expenses != null)
                    {
                        refundItems.AddRange(expenses);
                    }
                }

                if (shouldLoadTravels)
                {
                    // Travel subtitles use ByYearMonthDay instead of BeginDate.
                    var (unlockedIds, lockedIds) = await LoadOpenRefunds(RefundType.travel,
                        item => item.ByYearMonthDay, refundItems);

                    var travels = await LoadTravelItems(unlockedIds, lockedIds);
                    if (travels != null)
                    {
                        refundItems.AddRange(travels);
                    }
                }

                if (refundItems.Count > 0)
                {
                    // Comparing y to x sorts by SortDate in descending order: if A has an earlier
                    // SortDate than B, B comes first.
                    refundItems.Sort((PageListElement x, PageListElement y) =>
                    {
                        return y.SortDate.CompareTo(x.SortDate);
                    }
                    );
                }

                // The list and view changes are posted to the main thread because this code runs
                // after awaits.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ToDoManager.Refunds = refundItems;
                    // Ends refreshing on the current view before RecreateToDoView replaces it with
                    // one bound to the new data.
                    ToDoView.EndRefresh();
                    RecreateToDoView();
                }
                );
            }
            catch (MissingRefundException exMissRef)
            {
                // A missing refund is logged, and the whole load restarts from the beginning,
                // discarding partial results.
                Logger.Error(exMissRef.Message);
                await AddRefundItems();
            }
            catch (Exception ex)
            {
                // Any other failure, including the exception LoadOpenRefunds throws on a non-OK
                // response, goes to the page's default handler, and the to-do refunds are left
                // unchanged.
                DefaultExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Fetches one refund type with open status. It returns the unlocked and locked receipt
        /// numbers, and as a side effect appends display elements for the unlocked entries to the
        /// caller's list.
        /// </summary>
        private async Task<Tuple<List<string>, List<string>>>
            LoadOpenRefunds(RefundType type, Func<ReceiptItemModel, string> subtitle, List<PageListElement> refundItems)
        {
            // Any type other than expense uses the travel endpoint. Both responses are read as
            // ExpenseListResponseModel.
            var url = type == RefundType.expense ? "expense/ExpenseList" : "travel/TravelList";
            // Needs a logged-on user; AddRefundItems checks for one before calling.
            var parameter = new RefundListUriParameterModel
            {
                Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                Status = StaffMiscConstants.openStatus
            };

            var (responseModel, responseStatus) =
                await MiddlewareRequest.GetFromMiddleware<ExpenseListResponseModel>(url, parameter);
            if (responseStatus == HttpStatusCode.OK)
            {
                var unlockedIds = new List<string>();
                var lockedIds = new List<string>();
                foreach (var entry in responseModel.Receipts)
                {
                    // Locked receipts are recorded only by number and get no display element here.
                    if (entry.IsLocked)
                    {
                        lockedIds.Add(entry.ReceiptNr);
                        continue;
                    }

                    // The subtitle comes from the caller's selector, and the second line from the
                    // entry's status description.
                    refundItems.Add(new RefundDisplayListElement(entry)
                    {
                        Subtitle = subtitle(entry),
                        SubtitleLineTwo = entry.RStatusDescription
                    });
                    unlockedIds.Add(entry.ReceiptNr);
                }

                return new Tuple<List<string>, List<string>>(unlockedIds, lockedIds);
            }

            // Logged and thrown for any status other than OK; the general catch in AddRefundItems
            // handles it.
            Logger.Error($"failed middleware request {url} [{responseStatus}]");
            throw new Exception($"failed middleware request {url}[{responseStatus}]");
        }
    }
}
