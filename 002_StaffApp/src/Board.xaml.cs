/*
 * Drives the app's main screen: a master-detail page whose menu list in the master pane decides
 * what appears in the detail navigation stack. The selection handler switches on the chosen menu
 * item's Id and either logs out, pushes a page (sometimes a tabbed page built on the spot), or
 * opens an external browser URL. Some entries first check backend versions through
 * MiddlewareRequest. When a check fails, ShowErrorMessageIfVersionInvalid fills localized text
 * parameters and builds a Message. ShowInvalidVersionErrorMessage then shows it on the UI thread.
 * After successful navigation the list selection is cleared and the master pane is closed.
 */
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.BusinessObjects;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Board : MasterDetailPage
    {
        public AbsenceItem Item { get; set; }

        /// <summary>
        /// Builds the XAML tree, hooks the menu selection handler and logs one page-opened event
        /// with pagename "board" each time a Board is constructed.
        /// </summary>
        public Board()
        {
            InitializeComponent();
            // MasterPage is read only after InitializeComponent has run, so the subscription has
            // to stay after that call.
            MasterPage.ListView.ItemSelected += ListViewItemSelected;

            Logger.LogToFirebase(FirebaseEvent.Page_Opened, new Dictionary<string, string>() { { "pagename", "board" } });
        }

        private void ListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Resetting SelectedItem to null below raises ItemSelected again with a null item.
            // That call fails this pattern match and does nothing, so the reset does not loop back
            // into navigation.
            if (e.SelectedItem is BoardMenuItem item)
            {
                switch (item.Id)
                {
                    case BoardMaster.MENU_ID_LOGOUT: // Logout
                        // This branch leaves the list selection and the master pane as they are
                        // and hands control to the session logout.
                        SessionHandling.Instance.LogOutAndReturnToLogin(true);
                        break;

                    case BoardMaster.MENU_ID_ABSENCES: // Absence
                        // PushAsync is not awaited, so the selection reset and pane close below
                        // run while the navigation is still in progress.
                        DetailNavigationPage.PushAsync(new AbsenceListPage());
                        // ListView raises ItemSelected only when the selection changes. Clearing
                        // it lets the user tap the same entry again later.
                        MasterPage.ListView.SelectedItem = null;
                        // Closing the master pane makes the newly pushed detail page visible.
                        IsPresented = false;
                        break;

                    case BoardMaster.MENU_ID_PAYSLIPS: // Payroll 
                        // Tab bar colors come from the App-wide colors, and the title is looked up
                        // by text id with a given default text.
                        var paySlipDetail = new TabbedPage()
                        {
                            Title = Language.GetTextById(72, "Meine Nettozettel"),
                            BarBackgroundColor = App.BarBackground,
                            UnselectedTabColor = App.FadedText,
                            SelectedTabColor = App.BarText
                        };

                        var paySlipHistoryPage = new PaySlipHistoryPage()
                        {
                            Title = Language.GetTextById(310, "Meine Monatsnettozettel")
                        };

                        var annualPayslipHistoryPage = new AnnualPayslipHistoryPage()
                        {
                            Title = Language.GetTextById(309, "Meine Jahresnettozettel")
                        };

                        // Icons are set after construction and appear on the tabs. The order of
                        // the Children.Add calls below puts the monthly list first and the annual
                        // list second.
                        paySlipHistoryPage.IconImageSource = ImageSource.FromFile("moneybag_grey.png");
                        annualPayslipHistoryPage.IconImageSource = ImageSource.FromFile("annual_moneybag_grey.png");

                        paySlipDetail.Children.Add(paySlipHistoryPage);
                        paySlipDetail.Children.Add(annualPayslipHistoryPage);

                        DetailNavigationPage.PushAsync(paySlipDetail);

                        MasterPage.ListView.SelectedItem = null;
                        IsPresented = false;
                        break;

                    case BoardMaster.MENU_ID_SICKNOTE_CREATION: // Sicknotes
                        DetailNavigationPage.PushAsync(new SickNoteCreationPage());

                        MasterPage.ListView.SelectedItem = null;
                        IsPresented = false;
                        break;

                    case BoardMaster.MENU_ID_TRAVEL_EXPENSES: // Reimbursement
                        // Both checks are computed before branching so the error path can tell
                        // which one failed. This feature needs at least 2019.6.0 and 11.6.0.
                        var nortafenVersionOk = MiddlewareRequest.CheckIfNORTAFENVersionIsAtLeast(new Version(2019, 6, 0));
                        var progressVersionOk = MiddlewareRequest.CheckIfProgressVersionIsAtLeast(new Version(11, 6, 0));

                        if (nortafenVersionOk && progressVersionOk)
                        {
                            // Comparing with != true sends a missing session, a missing user and a
                            // false flag alike to the plain refund list. Only an explicit true
                            // builds the tabbed page with the certificate archive.
                            if (SessionHandling.Instance?.LoggedOnUser?.ShowCertivicateArchive != true)
                            {
                                // Only the push happens here. The selection reset and pane close
                                // for this path come after the if/else.
                                DetailNavigationPage.PushAsync(StandardListPageFactory.CreateRefundListPage());
                            }
                            else
                            {
                                // The tabbed page holds the refund list as the first tab and the
                                // certificate archive as the second, styled like the payslip tabs.
                                var reimbursementDetail = new TabbedPage()
                                {
                                    Title = Language.GetTextById(229, "Meine Reisen/Spesenbelege"),
                                    BarBackgroundColor = App.BarBackground,
                                    UnselectedTabColor = App.FadedText,
                                    SelectedTabColor = App.BarText
                                };

                                var travelCostsPage = StandardListPageFactory.CreateRefundListPage();

                                var certificateArchivePage = new CertificateArchivePage()
                                {
                                    Title = Language.GetTextById(422, "Bescheinigungen")
                                };

                                travelCostsPage.IconImageSource = ImageSource.FromFile("travel_receipt_small_grey.png");
                                certificateArchivePage.IconImageSource = ImageSource.FromFile("certificatea1_grey.png");

                                reimbursementDetail.Children.Add(travelCostsPage);
                                reimbursementDetail.Children.Add(certificateArchivePage);

                                DetailNavigationPage.PushAsync(reimbursementDetail);

                                MasterPage.ListView.SelectedItem = null;
                                IsPresented = false;
                            }
                        }
                        else
                        {
                            // No page is pushed on failure, but the lines after this block still
                            // clear the selection and close the pane.
                            ShowErrorMessageIfVersionInvalid(nortafenVersionOk, progressVersionOk);
                        }

                        // Runs for all three outcomes of this case: plain list, tabbed page or
                        // version error.
                        MasterPage.ListView.SelectedItem = null;
                        IsPresented = false;
                        break;

                    case BoardMaster.MENU_ID_WHISTLEBLOWING: //whistleblower
                        // The ?. chain yields null when there is no session or no logged-on user.
                        // The browser call is not awaited, so the pane closes right away.
                        Xamarin.Essentials.Browser.OpenAsync(SessionHandling.Instance?.LoggedOnUser?.WhistleBlowingURI, BrowserLaunchMode.External);
                        MasterPage.ListView.SelectedItem = null;
                        IsPresented = false;
                        break;

                    case BoardMaster.MENU_ID_CHANGE_PASSWORD: // Change Password
                        DetailNavigationPage.PushAsync(new ChangePasswordPage());

                        MasterPage.ListView.SelectedItem = null;
                        IsPresented = false;
                        break;
                    case BoardMaster.MENU_ID_CALENDAR: // Calendar
                        DetailNavigationPage.PushAsync(new CalendarPage());

                        MasterPage.ListView.SelectedItem = null;
                        IsPresented = false;
                        break;
                    case BoardMaster.MENU_ID_BALANCES: // Time Balances

                        DetailNavigationPage.PushAsync(StandardListPageFactory.CreateBalanceListPage());

                        MasterPage.ListView.SelectedItem = null;
                        IsPresented = false;
                        break;
                    case BoardMaster.MENU_ID_TIME_ARCHIVE: // Time Attestations
                        DetailNavigationPage.PushAsync(new TimeAttestArchivePage());

                        MasterPage.ListView.SelectedItem = null;
                        IsPresented = false;
                        break;
                    case BoardMaster.MENU_ID_EMPLOYEE_RECRUIT: // Employee recruit
                        // The Progress minimum matches the reimbursement check, while the NORTAFEN
                        // minimum is later.
                        var nortafenVersion = MiddlewareRequest.CheckIfNORTAFENVersionIsAtLeast(new Version(2021, 6, 0));
                        var progressVersion = MiddlewareRequest.CheckIfProgressVersionIsAtLeast(new Version(11, 6, 0));

                        // Referral needs a newer NORTAFEN version (2021.6.0) than reimbursement
                        // (2019.6.0); the Progress minimum of 11.6.0 is the same for both.
                        if (nortafenVersion && progressVersion)
                        {
                            var employeeRecruitPage = new EmployeeRecruitPage()
                            {
                                Title = Language.GetTextById(429, "Mitarbeiter werben")
                            };
                            employeeRecruitPage.IconImageSource = ImageSource.FromFile("employee_recruit.png");

                            DetailNavigationPage.PushAsync(employeeRecruitPage);

                            MasterPage.ListView.SelectedItem = null;
                            IsPresented = false;
                        }
                        else
                        {
                            // Unlike the reimbursement case, a failed check here leaves the
                            // selection and the open master pane unchanged.
                            ShowErrorMessageIfVersionInvalid(nortafenVersion, progressVersion);
                        }

                        break;
                    case BoardMaster.MENU_ID_RATE_COMPANY: // Rate company
                        var nortafenVersionRate = MiddlewareRequest.CheckIfNORTAFENVersionIsAtLeast(new Version(2021, 6, 2));
                        var progressVersionRate = MiddlewareRequest.CheckIfProgressVersionIsAtLeast(new Version(11, 6, 0));
                        // Rate company needs NORTAFEN 2021.6.2, Progress 11.6.0 and middleware
                        // 4.18.0. The middleware minimum is also passed as text below, so the
                        // message quotes 4.18.0 instead of the session's required middleware
                        // version.
                        var middlewareVersionRate = MiddlewareRequest.CheckIfMiddlewareVersionIsAtLeast(new Version(4, 18, 0));

                        if (nortafenVersionRate && progressVersionRate && middlewareVersionRate)
                        {
                            // The URL comes from the logged-on user through a ?. chain and can be
                            // null when no session or user exists.
                            Xamarin.Essentials.Browser.OpenAsync(SessionHandling.Instance?.LoggedOnUser?.RateCompanyURL, BrowserLaunchMode.External);

                            MasterPage.ListView.SelectedItem = null;
                            IsPresented = false;
                        }
                        else
                        {
                            // Only the first failing check gets a message: NORTAFEN and Progress
                            // outrank the middleware check, so a too-old middleware is reported
                            // only when the other two pass.
                            ShowErrorMessageIfVersionInvalid(nortafenVersionRate, progressVersionRate, middlewareVersionRate, "4.18.0");
                        }

                        break;

                    // Any other Id only clears the selection and closes the pane, without
                    // navigating.
                    default:
                        MasterPage.ListView.SelectedItem = null;
                        IsPresented = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Shows at most one message, chosen in this order: both NORTAFEN and Progress too old, NORTAFEN
        /// only, Progress only, then middleware. When every flag is true nothing is shown.
        /// middlewareVersionOk defaults to true, so callers that pass only two flags never reach
        /// the middleware branch.
        /// </summary>
        private void ShowErrorMessageIfVersionInvalid(bool nortafenVersionOk, bool progressVersionOk, bool middlewareVersionOk = true, string reqMiddlewareVersion = "")
        {
            // The message texts quote the session's required NORTAFEN and Progress versions, not the
            // minimums each feature checked above. When the two differ, the number shown can
            // differ from the one that failed.
            if (!nortafenVersionOk && !progressVersionOk)
            {
                // Parameters 1 and 2 are stored under id 159, the same id the Message below uses
                // as TextId. They are set before the message is built and shown.
                Language.UpdateParameterForTranslation(159, 1, SessionHandling.Instance.RequiredNORTAFENVersion.ToString());
                Language.UpdateParameterForTranslation(159, 2, SessionHandling.Instance.RequiredProgressVersion.ToString());

                var message = new Message
                {
                    Title = "Fehler",
                    TitleId = 25,
                    Text = "Die NORTAFEN-Version {$1} und Progress-Version {$2} ist zu niedrig für dieses Feature. Bitte wenden Sie sich an Ihren Systemadministrator.",
                    TextId = 159,
                    ConfirmText = "OK",
                    ConfirmTextId = 24
                };

                // For example, with NORTAFEN and Progress both too old, only this combined message
                // is shown. The single-version branches below are skipped.
                ShowInvalidVersionErrorMessage(message);
            }
            else if (!nortafenVersionOk)
            {
                // Only parameter 1 of text 163 is filled, with the session's required NORTAFEN
                // version.
                Language.UpdateParameterForTranslation(163, 1, SessionHandling.Instance.RequiredNORTAFENVersion.ToString());

                var message = new Message
                {
                    Title = "Fehler",
                    TitleId = 25,
                    Text = "Die NORTAFEN-Version {$1} ist zu niedrig für dieses Feature. Bitte wenden Sie sich an Ihren Systemadministrator.",
                    TextId = 163,
                    ConfirmText = "OK",
                    ConfirmTextId = 24
                };

                ShowInvalidVersionErrorMessage(message);
            }
            else if (!progressVersionOk)
            {
                // Only parameter 1 of text 164 is filled, with the session's required Progress
                // version.
                Language.UpdateParameterForTranslation(164, 1, SessionHandling.Instance.RequiredProgressVersion.ToString());

                var message = new Message
                {
                    Title = "Fehler",
                    TitleId = 25,
                    Text = "Die Progress-Version {$1} ist zu niedrig für dieses Feature. Bitte wenden Sie sich an Ihren Systemadministrator.",
                    TextId = 164,
                    ConfirmText = "OK",
                    ConfirmTextId = 24
                };

                ShowInvalidVersionErrorMessage(message);
            }
            else if (!middlewareVersionOk)
            {
                // With the default empty reqMiddlewareVersion, the session's required middleware
                // version is quoted. The rate-company case passes "4.18.0", so that text is quoted
                // instead.
                Language.UpdateParameterForTranslation(174, 1, reqMiddlewareVersion.IsNullOrEmpty() ? SessionHandling.Instance.RequiredMiddlewareVersion.ToString() : reqMiddlewareVersion);
                // Parameter 2 is the installed middleware version. If MiddlewareInfo is null, the
                // ?. chain short-circuits and passes null.
                Language.UpdateParameterForTranslation(174, 2, MiddlewareRequest.MiddlewareInfo?.MiddlewareVersion.ToString());

                var message = new Message
                {
                    Title = "Fehler",
                    TitleId = 25,
                    Text = "Für den Login wird mindestens Middleware-Version {$1} benötigt. Aktuell haben Sie Middleware-Version {$2}. Bitte wenden Sie sich an Ihren Systemadministrator.",
                    TextId = 174,
                    ConfirmText = "OK",
                    ConfirmTextId = 24
                };

                ShowInvalidVersionErrorMessage(message);
            }
        }

        /// <summary>
        /// Display is queued onto the UI thread with BeginInvokeOnMainThread, so this method
        /// returns before the message appears. The message is shown over the detail navigation
        /// page.
        /// </summary>
        private void ShowInvalidVersionErrorMessage(Message message)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(DetailNavigationPage, message);
            });
        }
    }
}
