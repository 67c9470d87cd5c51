/*
 * Builds the read-only view of one travel refund. FillData splits a RefundModel into travel
 * sections, drive times, retrenchments, km-book entries and other expenses, then builds the list
 * rows and the expense total. The DisplayPage getter creates a RefundDisplayPage from those rows,
 * the heading texts and the additional infos. ItemSelected sends a tapped row either to a list
 * page or to a cached detail page. Each page cache holds one slot per data item, filled with null
 * by FillData and populated on first open, so FillData must run before any row is opened.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Com.Sage.AllaRix.Reusable.BusinessObjects;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using StaffApp.Models.Refund;
using Xamarin.Forms;

namespace StaffApp.DataObjects
{
    /// <summary>
    /// Refund subtype for trips. displayPage, headingTexts, ExpenseData, expenseBills,
    /// documentNumbers, AccountingData, OpenExpenseBill and HandlePageLoadingError are used here
    /// but declared in ReadOnlyRefund.
    /// </summary>
    public class ReadOnlyTravel : ReadOnlyRefund
    {
        /// <summary>
        /// Raw models taken from the refund. After FillData, travelSectionsData and
        /// retrenchmentData are never null, while driveTimeData stays null when the refund has no
        /// drive times.
        /// </summary>
        private List<TravelSectionModel> travelSectionsData;
        private List<DriveTimeModel> driveTimeData;
        private List<RetrenchmentModel> retrenchmentData;

        /// <summary>
        /// Detail pages are built lazily and indexed in parallel with the matching data list. A
        /// null slot means that page has not been opened yet.
        /// </summary>
        private readonly List<TravelSectionDisplayPage> travelSections = new List<TravelSectionDisplayPage>();
        private readonly List<DriveTimeDisplayPage> driveTimePages = new List<DriveTimeDisplayPage>();
        private readonly List<RetrenchmentDisplayPage> retrenchmentPages = new List<RetrenchmentDisplayPage>();
        /// <summary>
        /// Expenses whose Category is "kmbuch", split off by FillData. kmBookEntries caches their
        /// pages at the same indices.
        /// </summary>
        private readonly List<ExpenseModel> kmBookData = new List<ExpenseModel>();
        private readonly List<KmBookDisplayPage> kmBookEntries = new List<KmBookDisplayPage>();
        /// <summary>
        /// Sum of the converted expense amounts. It is recomputed from zero on each
        /// RefreshDisplayListElements and shown as InfoToTheRight.
        /// </summary>
        private double expenseSum = 0;

        /// <summary>
        /// Both stay null until first built. The DisplayPage getter uses null to decide whether it
        /// must build them itself.
        /// </summary>
        private List<StandardListElement> displayListElements = null;
        private List<AdditonalInfo> additonalInfos = null;

        public ReadOnlyTravel() { }

        public override DetailPage DisplayPage
        {
            get
            {
                // The page is built once and then reused. Later data changes reach it only through
                // the refresh methods, which assign to its properties.
                if (displayPage == null)
                {
                    var accountingItem = new ToolbarItem { IconImageSource = "edit_white.png" };
                    // The toolbar button opens the accounting editor, passing a null argument.
                    accountingItem.Clicked += (o, s) => ShowAccountingInformation(null);
                    if (displayListElements == null)
                    {
                        RefreshDisplayListElements();
                    }

                    if (additonalInfos == null)
                    {
                        RefreshAccounting();
                    }
                    // ListItemSelected passes the tapped row's position, which ItemSelected
                    // matches against displayListElements.
                    displayPage = new RefundDisplayPage
                    {
                        Title = Language.GetTextById(54, "Reise"),
                        ImageSource = "travel_receipt.png",
                        ImageHeight = 64,
                        AccountingItem = accountingItem,
                        HeadingTexts = headingTexts,
                        AdditionalInfos = additonalInfos,
                        SeperatorLineVisible = true,
                        ListItems = displayListElements,
                        ListItemSelected = e => ItemSelected(e)
                    };
                }
                return displayPage;
            }
        }

        /// <summary>
        /// Rebuilds the headings from travelSectionsData. The destinations of all sections are
        /// joined with " - " and empty ones are skipped, so destinations A, empty and C give "A -
        /// C".
        /// </summary>
        protected override void RefreshHeadingTexts()
        {
            headingTexts.Clear();
            if (travelSectionsData != null && travelSectionsData.Count > 0)
            {
                //get travel section heading from destinations
                string destionations = "";
                foreach (TravelSectionModel travelSection in travelSectionsData)
                {
                    if (!String.IsNullOrEmpty(travelSection.Destination))
                    {
                        if (String.IsNullOrEmpty(destionations))
                        {
                            destionations = travelSection.Destination;
                        }
                        else
                        {
                            destionations = destionations + " - " + travelSection.Destination;
                        }
                    }
                }
                // Only the first section's Purpose is consulted. With a Purpose, the headings are
                // the Purpose followed by the destinations; without one, the headings are just the
                // destinations, or the fallback text 54 when there are none.
                var subtitle = travelSectionsData[0].Purpose;
                if (String.IsNullOrEmpty(subtitle))
                {
                    Title = Language.GetTextById(54, "Reise");
                    if (String.IsNullOrEmpty(destionations))
                    {
                        headingTexts.Add(Language.GetTextById(54, "Reise"));
                    }
                    else
                    {
                        headingTexts.Add(destionations);
                        Subtitle = destionations;
                    }
                }
                else
                {
                    Title = subtitle;
                    headingTexts.Add(subtitle);
                    if (!String.IsNullOrEmpty(destionations))
                    {
                        headingTexts.Add(destionations);
                        Subtitle = destionations;
                    }
                }
                // The trip span runs from the first section's begin to the last section's end, so
                // it relies on the sections being in travel order.
                var fromDate = travelSectionsData[0].BeginDate;
                var fromTime = travelSectionsData[0].BeginTime;
                var toDate = travelSectionsData[travelSectionsData.Count - 1].EndDate;
                var toTime = travelSectionsData[travelSectionsData.Count - 1].EndTime;
                if (!String.IsNullOrEmpty(fromDate))
                {
                    // A date D with time T gives "D, T". An empty time leaves the date on its own.
                    var dt = String.IsNullOrEmpty(fromTime) ? fromDate : fromDate + ", " + fromTime;
                    string subtitle1 = dt;
                    // This new list replaces any earlier one, including the one from
                    // RefreshAdditonalInfos. It is only built when the first section has a begin
                    // date.
                    additonalInfos = new List<AdditonalInfo>
                    {
                        new AdditonalInfo { Label = Language.GetTextById(186, "Von:"), Value = dt },
                    };
                    // An empty end date shows text 188 in place of a date. Otherwise the end is
                    // formatted the same way as the start.
                    dt = String.IsNullOrEmpty(toDate) ? Language.GetTextById(188, "offen") : (String.IsNullOrEmpty(toTime) ? toDate : toDate + ", " + toTime);
                    subtitle1 = subtitle1 + " - " + dt;
                    additonalInfos.Add(
                        new AdditonalInfo { Label = Language.GetTextById(187, "Bis:"), Value = dt }
                    );
                    // The date span becomes Subtitle only when no destination text was set above.
                    if (String.IsNullOrEmpty(Subtitle))
                    {
                        Subtitle = subtitle1;
                    }
                }
            }
            // The field is tested instead of the property, so a refresh never triggers the lazy
            // build in the DisplayPage getter.
            if (this.displayPage != null)
            {
                DisplayPage.HeadingTexts = headingTexts;
            }
            // Title ends as text 54 whichever branch ran above. Only Subtitle and headingTexts
            // keep the per-trip values.
            Title = Language.GetTextById(54, "Reise");
        }

        /// <summary>
        /// Builds the from/to infos from AccountingData, joining date and time with a space.
        /// Because the parts are concatenated as strings, a null part renders as empty.
        /// </summary>
        protected override void RefreshAdditonalInfos()
        {
            additonalInfos = new List<AdditonalInfo>
            {
                new AdditonalInfo { Label = Language.GetTextById(186, "Von:"), Value = AccountingData.FromDate + " " + AccountingData.FromTime },
                new AdditonalInfo { Label = Language.GetTextById(187, "Bis:"), Value = AccountingData.ToDate + " " + AccountingData.ToTime }
            };
            if (this.displayPage != null)
            {
                DisplayPage.AdditionalInfos = additonalInfos;
            }
        }

        /// <summary>
        /// Positions 0 and 1 are the fixed travel-section and retrenchment header rows. For other
        /// positions, the typed row is looked up and its own Index, not its list position, is
        /// passed to the opener.
        /// </summary>
        private void ItemSelected(int e)
        {
            // Navigation happens only when the main page is a MasterDetailPage whose Detail is a
            // NavigationPage. In any other layout the tap does nothing.
            var root = Application.Current.MainPage as MasterDetailPage;
            if (root != null)
            {
                var detail = root.Detail;
                var currNav = detail as NavigationPage;
                if (currNav != null)
                {
                    if (e == 0)
                    {
                        // The list page gets OpenTravelSection as its callback, so picking a
                        // section opens that section's cached detail page.
                        Device.BeginInvokeOnMainThread(() => currNav.PushAsync(StandardListPageFactory.CreateTravelSectionListPage(travelSectionsData, OpenTravelSection)));
                    }

                    if (e == 1)
                    {
                        Device.BeginInvokeOnMainThread(() => currNav.PushAsync(StandardListPageFactory.CreateRetrenchmentsListPage(retrenchmentData, OpenRetrenchment)));
                    }
                    else
                    {
                        // elem.Index is a position inside that row's own data list, because
                        // RefreshDisplayListElements restarts the counter at zero for each
                        // category.
                        if (displayListElements[e] is TypedListElement elem)
                        {
                            switch (elem.ElemType)
                            {
                                case TypedListElement.ElementType.Drivetime:
                                    OpenDriveTime(elem.Index);
                                    break;
                                case TypedListElement.ElementType.Expense:
                                    // Expenses are opened through the inherited OpenExpenseBill,
                                    // with the context string "reise".
                                    OpenExpenseBill(elem.Index, "reise");
                                    break;
                                case TypedListElement.ElementType.KmBook:
                                    OpenKmBook(elem.Index);
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reuses the page cached at driveTimePages[index]. A cached page whose LoadingWorked is
        /// false is initialised again; a missing page is created, stored and initialised. In every
        /// case the page is then pushed.
        /// </summary>
        private async void OpenDriveTime(int index)
        {
            var currentPage = Application.Current.MainPage;
            var root = currentPage as MasterDetailPage;
            if (root != null)
            {
                currentPage = root.Detail;
                if (currentPage is NavigationPage currNav)
                {
                    DriveTimeDisplayPage delivered = driveTimePages[index];
                    if (delivered != null)
                    {
                        if (!delivered.LoadingWorked) await delivered.Init("", driveTimeData[index], HandlePageLoadingError);
                    }
                    else
                    {
                        delivered = new DriveTimeDisplayPage
                        {
                            Index = index,
                            Title = Language.GetTextById(233, "Lenk- / Reisezeit")
                        };
                        // The page is stored before Init runs. If LoadingWorked is false
                        // afterwards, the next open for this index calls Init again instead of
                        // creating a new page.
                        driveTimePages[index] = delivered;
                        await delivered.Init("", driveTimeData[index], HandlePageLoadingError);
                    }

                    // Xamarin Fix: Calling PushAsync Directly inside a FormsCheckBox' event-handler causes a Fatal Error on iOS,
                    // especially on iOS 11 for some weird reason (https://hg.mozilla.org/mozilla-central/rev/4ed5aa302fab could be a lead to check against). 
                    // We want to maintain the Animation in this case. 
                    // So finally dispatching this to the Main Thread seems not to be correct but does the job.
                    Device.BeginInvokeOnMainThread(async () => await currNav.PushAsync(delivered));
                }
            }
        }

        /// <summary>
        /// Follows the same cache-then-init pattern as OpenDriveTime, using kmBookEntries and
        /// kmBookData. FillData keeps those two lists the same length.
        /// </summary>
        private async void OpenKmBook(int index)
        {
            var currentPage = Application.Current.MainPage;
            var root = currentPage as MasterDetailPage;
            if (root != null)
            {
                currentPage = root.Detail;
                if (currentPage is NavigationPage currNav)
                {
                    KmBookDisplayPage delivered = kmBookEntries[index];
                    if (delivered != null)
                    {
                        // The km-book Init takes the model first and the "reise" context second,
                        // unlike the section and drive-time pages.
                        if (!delivered.LoadingWorked) await delivered.Init(kmBookData[index], "reise", HandlePageLoadingError);
                    }
                    else
                    {
                        delivered = new KmBookDisplayPage
                        {
                            Title = Language.GetTextById(49, "Kilometerbuch"),
                            Index = index
                        };
                        kmBookEntries[index] = delivered;
                        await delivered.Init(kmBookData[index], "reise", HandlePageLoadingError);
                    }

                    // Xamarin Fix: Calling PushAsync Directly inside a FormsCheckBox' event-handler causes a Fatal Error on iOS,
                    // especially on iOS 11 for some weird reason (https://hg.mozilla.org/mozilla-central/rev/4ed5aa302fab could be a lead to check against). 
                    // We want to maintain the Animation in this case. 
                    // So finally dispatching this to the Main Thread seems not to be correct but does the job.
                    Device.BeginInvokeOnMainThread(async () => await currNav.PushAsync(delivered));
                }
            }
        }

        /// <summary>
        /// Called back from the travel-section list page with the picked index. It uses the same
        /// cache-then-init pattern over travelSections and travelSectionsData.
        /// </summary>
        private async void OpenTravelSection(int index)
        {
            var currentPage = Application.Current.MainPage;
            var root = currentPage as MasterDetailPage;
            if (root != null)
            {
                currentPage = root.Detail;
                if (currentPage is NavigationPage currNav)
                {
                    TravelSectionDisplayPage delivered = travelSections[index];
                    if (delivered != null)
                    {
                        if (!delivered.LoadingWorked) await delivered.Init("", travelSectionsData[index], HandlePageLoadingError);
                    }
                    else
                    {
                        delivered = new TravelSectionDisplayPage
                        {
                            Title = Language.GetTextById(181, "Reiseabschnitt"),
                            Index = index
                        };
                        travelSections[index] = delivered;
                        await delivered.Init("", travelSectionsData[index], HandlePageLoadingError);
                    }

                    // Xamarin Fix: Calling PushAsync Directly inside a FormsCheckBox' event-handler causes a Fatal Error on iOS,
                    // especially on iOS 11 for some weird reason (https://hg.mozilla.org/mozilla-central/rev/4ed5aa302fab could be a lead to check against). 
                    // We want to maintain the Animation in this case. 
                    // So finally dispatching this to the Main Thread seems not to be correct but does the job.
                    Device.BeginInvokeOnMainThread(async () => await currNav.PushAsync(delivered));
                }
            }
        }

        /// <summary>
        /// A retrenchment page is cached only after Init finishes, and a cached page is pushed
        /// without checking LoadingWorked or reloading.
        /// </summary>
        private async void OpenRetrenchment(int index)
        {
            var currentPage = Application.Current.MainPage;
            var root = currentPage as MasterDetailPage;
            if (root != null)
            {
                currentPage = root.Detail;
                if (currentPage is NavigationPage currNav)
                {
                    RetrenchmentDisplayPage delivered = retrenchmentPages[index];
                    if (delivered == null)
                    {
                        delivered = new RetrenchmentDisplayPage();
                        await delivered.Init(retrenchmentData[index]);
                        retrenchmentPages[index] = delivered;
                    }

                    // Xamarin Fix: Calling PushAsync Directly inside a FormsCheckBox' event-handler causes a Fatal Error on iOS,
                    // especially on iOS 11 for some weird reason (https://hg.mozilla.org/mozilla-central/rev/4ed5aa302fab could be a lead to check against). 
                    // We want to maintain the Animation in this case. 
                    // So finally dispatching this to the Main Thread seems not to be correct but does the job.
                    Device.BeginInvokeOnMainThread(async () => await currNav.PushAsync(delivered));
                }
            }
        }

        /// <summary>
        /// FillData leaves travelSectionsData and retrenchmentData non-null, so their Count is read
        /// without a check.
        /// </summary>
        private void RefreshDisplayListElements()
        {
            // Update count params
            Language.UpdateParameterForTranslation(318, 1, travelSectionsData.Count.ToString()); // Reiseabschnitte
            // The count parameters are set before the GetTextById calls below, so the two header
            // titles can include the number of sections and retrenchments.
            Language.UpdateParameterForTranslation(319, 1, retrenchmentData.Count.ToString()); // Kürzungen

            // The local list shadows the field, which keeps the previous rows until the new list
            // is sorted and assigned at the end. Its first two entries are the header rows that
            // ItemSelected expects at positions 0 and 1.
            var displayListElements = new List<StandardListElement>
            {
                new StandardListElement
                {
                    Title = Language.GetTextById(318, "Reiseabschnitte"), // Reiseabschnitte
                    ImageSource = Com.Sage.AllaRix.Reusable.AppCommons.App.TravelsectionImage
                },
                new StandardListElement
                {
                    Title = Language.GetTextById(319, "Kürzungen"), // Kürzungen
                    ImageSource = "meal.png"
                }
            };

            // Reset so that repeated refreshes do not add the same amounts to the total twice.
            expenseSum = 0;
            int index = 0;
            if (ExpenseData != null)
            {
                foreach (ExpenseModel expense in ExpenseData)
                {
                    // Each amount is divided by the expense's conversion rate. If ExtractRate
                    // returns 2, an Amount of "100,00" adds 50 to the sum.
                    double rate = Refund.ExtractRate(expense.ConversionRate);
                    TypedListElement expenseElem = new TypedListElement
                    {
                        ImageSource = "expense_receipt.png",
                        Index = index
                    };
                    // The title prefers TypeDescription, then CategoryDescription, then
                    // Description. The subtitle shows Note when the title already used
                    // Description, and shows Description otherwise.
                    expenseElem.Title = String.IsNullOrEmpty(expense.TypeDescription) ? (String.IsNullOrEmpty(expense.CategoryDescription) ? expense.Description : expense.CategoryDescription) : expense.TypeDescription;
                    expenseElem.Subtitle = expenseElem.Title == expense.Description ? expense.Note : expense.Description;
                    double amount;
                    // Amounts are parsed with German culture, so a comma is the decimal separator.
                    // A zero, negative or unparsable Amount falls back to Count times Rate.
                    if (double.TryParse(expense.Amount, NumberStyles.Any, CultureInfo.CreateSpecificCulture("de-DE"), out amount) && amount > 0)
                    {
                        amount = amount / rate;
                        expenseElem.InfoToTheRight = CurrencyValueListElement.FormatAsCurrency(amount);
                        expenseSum += amount;
                    }
                    else
                    {
                        double count, entryRate;
                        // With Count "3", Rate "0,30" and conversion rate 1, the amount is 0.9. If
                        // either value fails to parse or is not positive, the row shows no amount
                        // and adds nothing to the sum.
                        if (double.TryParse(expense.Count, NumberStyles.Any, CultureInfo.CreateSpecificCulture("de-DE"), out count)
                            && double.TryParse(expense.Rate, NumberStyles.Any, CultureInfo.CreateSpecificCulture("de-DE"), out entryRate) &&
                            count > 0 && entryRate > 0)
                        {
                            amount = count * entryRate / rate;
                            expenseElem.InfoToTheRight = CurrencyValueListElement.FormatAsCurrency(amount);
                            expenseSum += amount;
                        }
                    }
                    documentNumbers.Add(expense.DocumentNr);
                    displayListElements.Add(expenseElem);
                    index++;
                }
            }
            if (kmBookData != null)
            {
                // The index restarts at zero because a typed row's Index addresses its category's
                // own data list and page cache.
                index = 0;
                foreach (ExpenseModel kmBookEntry in kmBookData)
                {
                    // Distance is KmNew minus KmOld, so 12500 and 12620 show as "120 km".
                    int distance = kmBookEntry.KmNew - kmBookEntry.KmOld;
                    TypedListElement kmBookElem = new TypedListElement
                    {
                        ImageSource = "kilometerbuch.png",
                        Index = index
                    };
                    kmBookElem.Title = Language.GetTextById(49, "Kilometerbuch");
                    kmBookElem.InfoToTheRight = distance.ToString() + " km";
                    kmBookElem.Subtitle = kmBookEntry.LeaveDate;
                    // ItemSelected uses this type to route a tap to OpenKmBook.
                    kmBookElem.ElemType = TypedListElement.ElementType.KmBook;
                    documentNumbers.Add(kmBookEntry.DocumentNr);
                    displayListElements.Add(kmBookElem);
                    index++;
                }
            }
            if (driveTimeData != null)
            {
                index = 0;
                foreach (DriveTimeModel driveTime in driveTimeData)
                {
                    TypedListElement driveTimeElem = new TypedListElement
                    {
                        ImageSource = "lzrz_small.png",
                        ElemType = TypedListElement.ElementType.Drivetime,
                        Index = index
                    };
                    // A drive time whose Category is not "rz", "lz" or "az" keeps its title unset.
                    switch (driveTime.Category)
                    {
                        case "rz":
                            driveTimeElem.Title = Language.GetTextById(401, "Reisezeit");
                            break;
                        case "lz":
                            driveTimeElem.Title = Language.GetTextById(402, "Lenkzeit");
                            break;
                        case "az":
                            driveTimeElem.Title = Language.GetTextById(403, "Arbeitszeit");
                            break;
                    }
                    // Each part is concatenated as a string, so a missing date or time leaves a
                    // gap rather than failing.
                    driveTimeElem.Subtitle = driveTime.BeginDate + " " + driveTime.BeginTime + " - " + driveTime.EndDate + " " + driveTime.EndTime;
                    displayListElements.Add(driveTimeElem);
                    index++;
                }
            }
            // The refund total covers only expense rows. Km-book and drive-time rows never add to
            // expenseSum.
            InfoToTheRight = CurrencyValueListElement.FormatAsCurrency(expenseSum);
            if (this.displayPage != null)
            {
                DisplayPage.HeadingTexts = headingTexts;
                DisplayPage.AdditionalInfos = additonalInfos;
            }

            // Sorting happens after the indices are assigned, so rows move but each one keeps its
            // Index into its own data list.
            displayListElements = SortListElements(displayListElements);
            this.displayListElements = displayListElements;
        }

        protected override string AccountingType => "travel";

        /// <summary>
        /// Adds one null page slot per item to each cache, so the open methods can index the caches
        /// directly by data position.
        /// </summary>
        public override void FillData(RefundModel item)
        {
            travelSectionsData = item.TravelSections ?? new List<TravelSectionModel>();
            // Because of ?., a null list makes the comparison against a null int? false, so no
            // slots are added.
            for (int i = 0; i < item.TravelSections?.Count; ++i)
            {
                travelSections.Add(null);
            }
            // Drive times keep a null list when absent. RefreshDisplayListElements checks for null
            // before iterating it.
            driveTimeData = item.DriveTimes;
            for (int i = 0; i < item.DriveTimes?.Count; ++i)
            {
                driveTimePages.Add(null);
            }
            retrenchmentData = item.Retrenchments ?? new List<RetrenchmentModel>();
            for (int i = 0; i < item.Retrenchments?.Count; ++i)
            {
                retrenchmentPages.Add(null);
            }
            ImageSource = "travel_receipt.png";
            AccountingData = item.Accounting;
            // Accounting is refreshed from the AccountingData just assigned, before the expenses
            // are split.
            RefreshAccounting();
            if (item.Expenses != null)
            {
                foreach (ExpenseModel expense in item.Expenses)
                {
                    // Km-book entries go to their own data and page lists. Every other expense
                    // goes to ExpenseData and gets a slot in the inherited expenseBills cache.
                    if ("kmbuch" == expense.Category)
                    {
                        kmBookData.Add(expense);
                        kmBookEntries.Add(null);
                    }
                    else
                    {
                        ExpenseData.Add(expense);
                        expenseBills.Add(null);
                    }
                }
            }
            // Rows are built last, once every data list is filled, which also sets the expense
            // total.
            RefreshDisplayListElements();
        }

        /// <summary>
        /// Sorts the rows after the two headers by descending TimeStamp, since secondElem is
        /// compared to firstElem. A pair containing any non-typed row compares as equal.
        /// </summary>
        private List<StandardListElement> SortListElements(List<StandardListElement> listElements)
        {
            // The two header rows stay in front. Only the entries after them are sorted.
            listElements.Sort(2, listElements.Count - 2, Comparer<StandardListElement>.Create(delegate (StandardListElement x, StandardListElement y)
            {
                if (x is TypedListElement firstElem && y is TypedListElement secondElem)
                {
                    // A zero TimeStamp on the first element makes the pair compare equal.
                    // List.Sort is not stable, so equal rows may change their relative order.
                    return (firstElem.TimeStamp == 0 || firstElem.TimeStamp == 0) ? 0 : secondElem.TimeStamp.CompareTo(firstElem.TimeStamp);
                }
                return 0;
            }));
            // The list is sorted in place, and the same instance is returned.
            return listElements;
        }
    }
}
