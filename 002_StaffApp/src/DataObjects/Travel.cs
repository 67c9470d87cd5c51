/*
 * Keeps one travel expense document as parallel lists for each kind of entry: travel sections,
 * drive times, retrenchments, km book entries, and the expense bills held by the base class. Each
 * kind has a list of field lists with the data and a list of input pages, where a null page slot
 * marks an entry that is loaded but whose page has not been built yet. Pages are built on demand
 * and pushed onto the detail navigation stack. Their continue actions write the edited fields back
 * into the data list, validate them, rebuild the display rows and call SaveData, which posts the
 * whole travel to the middleware. Submitting goes through CheckForProgress, which builds and loads
 * every missing page, then CheckInputs, which stops at the first faulty entry, and only then
 * SendToProgress, which forwards the travel.
 */
using Acr.UserDialogs;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.BusinessObjects;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Newtonsoft.Json.Linq;
using StaffApp.Exceptions;
using StaffApp.Models;
using StaffApp.Models.Expense;
using StaffApp.Models.Travel;
using StaffApp.UIElements;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace StaffApp.DataObjects
{

    /// <summary>
    /// A refund of type travel. Each page's Index must equal its position in both its page list and
    /// its data list, so every add, replace and delete below touches both lists and renumbers the
    /// pages afterwards.
    /// </summary>
    public class Travel : Refund
    {
        /// <summary>
        /// Options of the Create button's action sheet. The constructor adds them, depending on the
        /// travel settings, and OnCreateClicked shows the sheet.
        /// </summary>
        private readonly ActionSheetConfig actionSheetConfig = new ActionSheetConfig
        {
            Title = Language.GetTextById(56, "Erstellen"),
            Cancel = new ActionSheetOption(Language.GetTextById(48, "Abbrechen"))
        };

        /// <summary>
        /// Begin and end of each section are read from "datvon"/"zeitvon" and "datbis"/"zeitbis".
        /// WriteIntoTravelSectionData keeps the sections ordered by begin and back to back, and
        /// several methods rely on that order.
        /// </summary>
        private readonly List<List<DisplayfieldModel>> travelSectionsData = new List<List<DisplayfieldModel>>();
        /// <summary>
        /// Parallel to travelSectionsData. A null slot means the section came from FillData or its
        /// page was dropped by UpdateSectionDateTime, and the TravelSectionInputPage property
        /// rebuilds it.
        /// </summary>
        private readonly List<TravelSectionInputPage> travelSections = new List<TravelSectionInputPage>();
        /// <summary>
        /// -1 selects the initial section page. Any other value is the index that the
        /// TravelSectionInputPage property resolves, and DeleteTravelSection removes the section at
        /// this index.
        /// </summary>
        private int selectedTravelSection = -1;

        /// <summary>
        /// Drive times use the same pairing: a data list plus a page list with null slots for
        /// entries whose pages have not been built yet.
        /// </summary>
        private readonly List<List<DisplayfieldModel>> driveTimeData = new List<List<DisplayfieldModel>>();
        private readonly List<DrivetimeInputPage> driveTimes = new List<DrivetimeInputPage>();

        /// <summary>
        /// Each retrenchment holds one "datum" string in dd.MM.yyyy form. The date checks below
        /// compare this string or parse it with that exact format.
        /// </summary>
        private readonly List<List<DisplayfieldModel>> retrenchmentData = new List<List<DisplayfieldModel>>();
        private readonly List<RetrenchmentInputPage> retrenchments = new List<RetrenchmentInputPage>();

        /// <summary>
        /// Km book entries follow the same pairing. Their km and date values are checked only in
        /// CheckInputs, not when an entry is written.
        /// </summary>
        private readonly List<List<DisplayfieldModel>> kmBookData = new List<List<DisplayfieldModel>>();
        private readonly List<KmBookInputPage> kmBookEntries = new List<KmBookInputPage>();

        /// <summary>
        /// Passed as the first argument to the accounting page's Init, both in InitialInputPage and
        /// in CheckForProgress.
        /// </summary>
        protected override string AccountingType { get => "travel"; }
        public override RefundType RefundType => RefundType.travel;

        public string TravelId { get; set; } = null;

        /// <summary>
        /// The item given to FillData. SaveData compares new data against it to detect changes to a
        /// checked-out travel, and DisplayPage reads its LastChanged.
        /// </summary>
        private TravelItem originalItem = null;

        /// <summary>
        /// Cached display values. They are built by the RefreshDisplay methods, and the DisplayPage
        /// getter builds them if they are still null.
        /// </summary>
        private List<string> headingTexts = null;
        private List<AdditonalInfo> additonalInfos = null;
        private List<StandardListElement> displayListElements = null;

        /// <summary>
        /// Built once by the DisplayPage getter. Many methods check it for null, because saves and
        /// deletions can run before the page exists.
        /// </summary>
        private RefundDisplayPage displayPage = null;

        /// <summary>
        /// The page returned while selectedTravelSection is -1. It is cached so that the first tab,
        /// InitialInputPage and ContinueInitialTravelInput all work on the same instance.
        /// </summary>
        private TravelSectionInputPage initialTravelSectionInputPage = null;

        /// <summary>
        /// Builds the action sheet. The travel section option is added in every case, and each
        /// other option only when its setting is not "hidden". It also creates the Create button.
        /// </summary>
        public Travel() : base()
        {
            // After an expense bill is deleted, the rows and heading texts are rebuilt from the
            // in-memory lists.
            refreshAfterBillDeletion = () => RefreshDisplay();

            AddToInternalActionSheetConfig(Language.GetTextById(181, "Reiseabschnitt"), () => CreateNewTravelSectionInputPage(), "abschnitt_small.png");

            // With the drive time setting "hidden" the option is never offered, and FillData also
            // skips stored drive times.
            if (SessionHandling.Instance.TravelSettings.TripTimesStatus != "hidden")
            {
                AddToInternalActionSheetConfig(Language.GetTextById(200, "Lenk- / Reisezeiten"), () =>
                {
                    // A fresh page is built on each selection. WriteDriveTimeData decides from its
                    // Index whether it is appended or replaces an entry.
                    DrivetimeInputPage newPage = new DrivetimeInputPage
                    {
                        ActionToContinue = WriteDriveTimeData,
                        Title = Language.GetTextById(233, "Lenk- / Reisezeit")
                    };

                    newPage.FailElementSuccessAction = () => ShowRequiredFieldsError(newPage);
                    // Pages are pushed only when the main page is a MasterDetailPage whose detail
                    // is a NavigationPage. Otherwise the option does nothing.
                    if (Xamarin.Forms.Application.Current.MainPage is MasterDetailPage master && master.Detail is NavigationPage navigationPage)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // Init with no data gives an empty form. Both Init and the push run
                            // inside the main-thread callback, so the page is loaded before it is
                            // shown.
                            await newPage.Init(null, null, HandlePageLoadingError, true);
                            await PushToStackWithRefreshOnPopAsync(newPage, navigationPage);
                        });

                    }
                }, "lzrz_small.png");
            }

            if (SessionHandling.Instance.TravelSettings.ExpensesStatus != "hidden")
            {
                AddToInternalActionSheetConfig(Language.GetTextById(50, "Spesenbeleg"), async () =>
                {
                    // -1 marks a new bill. CreateExpenseBillPage, for that index, fills the travel
                    // section picker so the bill can be tied to a section.
                    selectedExpenseBillIndex = -1;
                    var newExpenseBillInputPage = ExpenseBillInputPage as ExpenseBillInputForTravelPage;
                    if (Xamarin.Forms.Application.Current.MainPage is MasterDetailPage master && master.Detail is NavigationPage navigationPage)
                    {
                        // Unlike the drive time option, Init is awaited here before the push is
                        // queued on the main thread.
                        await newExpenseBillInputPage.Init(null, null, HandlePageLoadingError);
                        Device.BeginInvokeOnMainThread(async () => await PushToStackWithRefreshOnPopAsync(newExpenseBillInputPage, navigationPage));
                    }
                }, "expense_receipt_small.png");
            }

            if (SessionHandling.Instance.TravelSettings.KMBookStatus != "hidden")
            {
                AddToInternalActionSheetConfig(Language.GetTextById(49, "Kilometerbuch"), async () =>
                {
                    // Like the drive time option, a new empty km book page is built on every
                    // selection, with WriteKmBookData as its continue action.
                    var newPage = new KmBookInputPage
                    {
                        ActionToContinue = WriteKmBookData,
                        Title = Language.GetTextById(49, "Kilometerbuch")
                    };
                    newPage.FailElementSuccessAction = () => ShowRequiredFieldsError(newPage);
                    if (Xamarin.Forms.Application.Current.MainPage is MasterDetailPage master && master.Detail is NavigationPage navigationPage)
                    {
                        await newPage.Init(null, null, HandlePageLoadingError);
                        Device.BeginInvokeOnMainThread(async () => await PushToStackWithRefreshOnPopAsync(newPage, navigationPage));
                    }
                }, "kilometerbuch.png");
            }

            if (SessionHandling.Instance.TravelSettings.RetrenchmentStatus != "hidden")
            {
                // This option and the retrenchment list page's new-item action both lead to
                // CreateNewRetrenchmentInputPage.
                AddToInternalActionSheetConfig(Language.GetTextById(206, "Kürzung"), () => CreateNewRetrenchmentInputPage(), "meal_small.png");
            }

            // Builds the single Create button that opens the action sheet above.
            RefreshButtonList();
        }

        /// <summary>
        /// Setting the selection to Count points past the last section, so the
        /// TravelSectionInputPage property returns a new page with that Index without storing it.
        /// When sections exist, CreateTravelSectionPage prefills its begin with the last section's
        /// end.
        /// </summary>
        private async void CreateNewTravelSectionInputPage()
        {
            selectedTravelSection = travelSectionsData.Count;

            // Read once into a local, because for an index past the end the property builds a new
            // page on every read.
            var newTravelSectionInputPage = TravelSectionInputPage;

            if (Xamarin.Forms.Application.Current.MainPage is MasterDetailPage master && master.Detail is NavigationPage navigationPage)
            {
                // Only when WriteIntoTravelSectionData accepts the data does the page get added to
                // travelSections.
                await newTravelSectionInputPage.Init(null, null, HandlePageLoadingError);
                Device.BeginInvokeOnMainThread(async () => await PushToStackWithRefreshOnPopAsync(newTravelSectionInputPage, navigationPage));
            }

        }

        /// <summary>
        /// Offers a retrenchment for a day that has none yet, limited to the trip's days. When
        /// every day already has one, it shows a message instead and re-enables the button that
        /// started it.
        /// </summary>
        private void CreateNewRetrenchmentInputPage(AutoTranslationButton button = null)
        {
            // Kept outside the try: only NoPossibleDateException is handled here, so errors from
            // reading the timespan pass through to the caller.
            var timespan = GetTravelTimespan();
            try
            {
                // Throws NoPossibleDateException when every day from the first to the last trip
                // day already has a retrenchment.
                var retrenchmentDate = FindSuitableRetrenchmentDate(timespan.Item1, timespan.Item2);

                // The page limits the date picker to the trip bounds. WriteRetrenchment later
                // decides from its Index whether it appends or replaces.
                var newPage = new RetrenchmentInputPage(this)
                {
                    ActionToContinue = WriteRetrenchment,
                    MinimumDate = timespan.Item1,
                    MaximumDate = timespan.Item2,
                    Date = retrenchmentDate,
                    Title = Language.GetTextById(206, "Kürzung")
                };
                if (Xamarin.Forms.Application.Current.MainPage is MasterDetailPage master && master.Detail is NavigationPage navigationPage)
                {
                    Device.BeginInvokeOnMainThread(async () => await PushToStackWithRefreshOnPopAsync(newPage, navigationPage));
                }
            }
            catch (NoPossibleDateException)
            {
                if (Xamarin.Forms.Application.Current.MainPage is MasterDetailPage master && master.Detail is NavigationPage navigationPage)
                {
                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(navigationPage.CurrentPage, new Message
                    {
                        Title = "Keine neue Kürzung möglich!",
                        TitleId = 265,
                        Text = "Es wurden bereits Kürzungen für alle Reisetage angelegt!",
                        TextId = 266,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    }); ;

                }
                // The button comes from the retrenchment list page, which passes it to this
                // new-item action. On success nothing re-enables it here.
                if(button != null)
                {
                    Device.BeginInvokeOnMainThread(()=>button.IsEnabled = true);
                }
            }
        }

        /// <summary>
        /// The trip runs from the begin of the first section to the end of the last one. With an
        /// open end date the end is DateTime.MaxValue, and with an end date but no end time it is
        /// the last millisecond of that day. Callers rely on at least one section existing.
        /// </summary>
        public Tuple<DateTime, DateTime> GetTravelTimespan()
        {
            if (travelSectionsData.Count > 1)
            {
                return new Tuple<DateTime, DateTime>(
                    ExtractBeginDateTime(travelSectionsData[0]),
                    ExtractEndDateTime(travelSectionsData[travelSectionsData.Count - 1]));
            }
            else
            {
                // With a single section, ExtractDateTimes gives the same begin and end as the
                // branch above.
                return ExtractDateTimes(travelSectionsData[0]);
            }
        }

        /// <summary>
        /// Collects the countries of all sections that touch the given day, using the user's trip
        /// country for sections without a "land" field. Example: a section from day 1 to day 3 in
        /// country A and one from day 3 to day 5 in country B give A and B for day 3, only A for
        /// day 2.
        /// </summary>
        public List<PickListEntry> GetVisitedCountriesForDay(DateTime day)
        {
            // Only the calendar day counts, so the time is dropped before the section bounds are
            // compared.
            if(day.TimeOfDay.Ticks > 0)
            {
                day = new DateTime(day.Year, day.Month, day.Day);
            }
            var results = new List<PickListEntry>();
            for (int i = 0; i < travelSectionsData.Count; i++)
            {
                var timespan = ExtractDateTimes(travelSectionsData[i]);
                // Section bounds are cut to whole days, so a section ending at 10:00 still counts
                // for that whole day.
                var begin = new DateTime(timespan.Item1.Year, timespan.Item1.Month, timespan.Item1.Day);
                var end = new DateTime(timespan.Item2.Year, timespan.Item2.Month, timespan.Item2.Day);
                // The sections are ordered by begin, so the first section starting after the day
                // ends the search. Setting i to Count leaves the for loop.
                if(begin > day)
                {
                    i = travelSectionsData.Count;
                }
                else
                {
                    if(end < day)
                    {
                        continue;
                    }
                    else
                    {
                        var countryModel = FindModel(travelSectionsData[i],"land");
                        var newCountry = new PickListEntry
                        {
                            Label = countryModel == null?
                                SessionHandling.Instance?.LoggedOnUser?.TripCountryDescription:
                                countryModel?.DisplayValue,
                            Value =  countryModel == null?
                                SessionHandling.Instance?.LoggedOnUser?.TripCountry:
                                countryModel?.Value
                 
                        };
                        // Entries with no label or value are left out, and Contains, which uses
                        // PickListEntry's equality, keeps a country from being listed twice when
                        // several sections that day share it.
                        if(newCountry.Label != null
                            && newCountry.Value != null
                            && !results.Contains(newCountry))
                        {
                            results.Add(newCountry);
                        }
                    }
                }
            }
            // The order comes from PickListEntry's own comparison.
            results.Sort();
            return results;
        }
        /// <summary>
        /// Compares the new "datum" string with every other retrenchment and skips both the entry
        /// itself (same list object) and the slot being edited. A clash throws SaveDataException,
        /// so any return is true.
        /// </summary>
        private bool CheckRetrenchmentValues(List<DisplayfieldModel> values, int currentPageIndex)
        {
            var retreatDate = GetValue(values, "datum");
            for (int i = 0; i < retrenchmentData.Count; i++)
            {
                if (ReferenceEquals(retrenchmentData[i], values) || i == currentPageIndex)
                {
                    // we're checking ourselves
                    continue;
                }

                var dataValues = retrenchmentData[i];
                var retreatValue = GetValue(dataValues, "datum");

                if (retreatValue == retreatDate)
                {
                    throw new SaveDataException(Language.GetTextById(244, "Es gibt bereits Kürzungen für diesen Tag."));
                }
            }
            return true;
        }

        /// <summary>
        /// Returns today when today lies within the trip and is still free, otherwise the first
        /// free day from the trip's first day on. Example: a trip from day 1 08:00 to day 3 18:00
        /// with retrenchments on days 1 and 2, today outside the trip: the loop checks day 1, day
        /// 2, then day 3 at midnight, which is at or before day 3 18:00, and returns day 3.
        /// </summary>
        private DateTime FindSuitableRetrenchmentDate(DateTime fromDate, DateTime toDate)
        {
            var date = DateTime.Now.Date;

            //when we're travelling right now, show current date
            if (date >= fromDate && date <= toDate && IsDatePossibleForRetrenchment(date))
            {
                return date;
            }

            //otherwise find the first date without any retrenchment
            date = fromDate.Date;
            // date is midnight and toDate keeps its time, so the last trip day is included.
            for(;date <= toDate; date = date.AddDays(1))
            {
                if (IsDatePossibleForRetrenchment(date))
                {
                    return date;
                }
            }

            // CreateNewRetrenchmentInputPage catches this and shows that every trip day already
            // has a retrenchment.
            throw new NoPossibleDateException("No possible date found");
        }

        /// <summary>
        /// A day is free when no retrenchment's "datum" string equals the day written in dd.MM.yyyy
        /// form. The dots in that format are literal characters, so the string does not depend on
        /// the culture.
        /// </summary>
        private bool IsDatePossibleForRetrenchment(DateTime date)
        {
            foreach (var data in retrenchmentData)
            {
                var retreatValue = GetValue(data, "datum");

                if (retreatValue == date.ToString("dd.MM.yyyy"))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True when any retrenchment's parsed "datum" lies between begin and end, both included.
        /// Entries whose date does not parse are ignored. Example: begin day 3, end day 5 and a
        /// retrenchment on day 5 give true.
        /// </summary>
        private bool AreRetrenchmentsInTimespan(DateTime begin, DateTime end)
        {
            foreach(var data in retrenchmentData)
            {
                if(DateTime.TryParseExact(GetValue(data, "datum"), "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date))
                {
                    if(begin <= date && end >= date)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool CheckDriveTimeValues(List<DisplayfieldModel> values, int currentPageIndex)
        {
            // just check whether our time interval does not overlap with any other time interval, except the one on the current index (we overwrite it)
            bool isValid = true;

            // Without a time, the end falls on the last millisecond of the end day, so such an
            // entry blocks the whole rest of that day.
            var valuesBegin = ExtractBeginDateTime(values);
            var valuesEnd = ExtractEndDateTime(values);

            for (int i = 0; i < driveTimeData.Count; i++)
            {
                // do not check the current index (because we don't have to check the same)
                if (driveTimeData.Count > currentPageIndex && !i.Equals(currentPageIndex) || driveTimeData.Count <= currentPageIndex)
                {
                    var compareTimespan = new Tuple<DateTime, DateTime>(
                        ExtractBeginDateTime(driveTimeData[i]), 
                        ExtractEndDateTime(driveTimeData[i]));

                    // Intervals are half-open. An entry may start exactly where another ends, or
                    // end exactly where another starts, e.g. 08:00-10:00 and 10:00-12:00 are
                    // allowed. Any strict overlap, including enclosing another entry, makes the entry invalid.
                    if (valuesBegin.Ticks < compareTimespan.Item2.Ticks && valuesEnd.Ticks > compareTimespan.Item1.Ticks)
                    {
                        isValid = false;
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// Saves a drive time page: it gives the page a slot, stamps and validates the data,
        /// rejects overlaps with other drive times, then stores the data, refreshes the rows and
        /// saves. Any SaveDataException keeps the page open and shows its message.
        /// </summary>
        void WriteDriveTimeData(SimpleInputPage page)
        {
            try
            {
                if (page is DrivetimeInputPage drivetimeInputPage)
                {
                    List<DisplayfieldModel> newDrivetimeData = drivetimeInputPage.Values;

                    // When overwriting a drive time element previous added drive time elements must be removed first
                    if (driveTimes.Count > driveTimeData.Count)
                    {
                        driveTimes.RemoveRange(driveTimeData.Count, driveTimes.Count - driveTimeData.Count);
                    }

                    // A new entry gets the next free slot. Until its data is appended below, the
                    // page list is one longer than the data list, and that is the state the trim
                    // above cleans up.
                    if (drivetimeInputPage.Index < 0 || !(drivetimeInputPage.Index < driveTimes.Count))
                    {
                        drivetimeInputPage.Index = driveTimes.Count;
                        driveTimes.Add(drivetimeInputPage);
                    }

                    // A field holding only a TimeStamp, in milliseconds since DateTime.MinValue.
                    // The display rows are sorted by it, newest first.
                    newDrivetimeData.Add(new DisplayfieldModel { TimeStamp = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond });
                 
                    var pageIndex = page.Index;
                    // Used here only to validate the data: it throws when the begin is missing or
                    // the end is not after the begin. It also writes the begin date into an empty
                    // "datbis" when only an end time is given.
                    ComputeAndCheckDateTimes(newDrivetimeData);

                    if (CheckDriveTimeValues(newDrivetimeData, pageIndex))
                    {
                        drivetimeInputPage.DataArray = newDrivetimeData;

                        // Index equal to Count means a new entry, which is appended. An Index
                        // within range replaces that entry.
                        if (driveTimeData.Count == drivetimeInputPage.Index)
                        {
                            driveTimeData.Add(newDrivetimeData);
                        }
                        else
                        {
                            if (driveTimeData.Count > drivetimeInputPage.Index && drivetimeInputPage.Index >= 0)
                            { driveTimeData[drivetimeInputPage.Index] = newDrivetimeData; }
                            else
                                throw new SaveDataException(Language.GetTextById(121, "Der Beleg konnte nicht gespeichert werden"));
                        }

                        RefreshDisplay();
                        // SaveData posts the travel and pops this page afterwards.
                        SaveData(page);
                    }
                    else
                    {
                        // when adding a new drive time period that conflicts with others, give feedback
                        throw new SaveDataException(Language.GetTextById(235, "Es gibt Überschneidungen von Lenk- / Reisezeitspannen. Bitte passen Sie die Eingaben an."));
                    }
                }
                else
                {
                    throw new SaveDataException("Wrong InputPage Type");
                }
            }
            catch (SaveDataException ex)
            {
                // The page stays on screen. Continue and the input panel are enabled again on the
                // main thread so the user can correct the data and retry.
                if(page is InputPage input)
                {
                    input.ShouldRefresh = true;

                    Device.BeginInvokeOnMainThread(()=>
                    {
                        input.ContinueIsEnabled = true;
                        input.InputPanelIsEnabled = true;
                    });
                }

                Com.Sage.AllaRix.Reusable.Display.MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(page,
                    new Message
                    {
                        Title = "Fehler",
                        TitleId = 25,
                        Text = ex.Message,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    });
            }
        }

        /// <summary>
        /// Saves a retrenchment page the same way as WriteDriveTimeData, but validates only against
        /// another retrenchment on the same day. Pages of any other type are ignored without a
        /// message.
        /// </summary>
        private void WriteRetrenchment(SimpleInputPage page)
        {
            try
            {
                if (page is RetrenchmentInputPage retrenchmentInputPage)
                {
                    List<DisplayfieldModel> newRetrenchmentData = retrenchmentInputPage.Values;

                    // When overwriting a retrenchment element previous added retrenchment elements must be removed first
                    if (retrenchments.Count > retrenchmentData.Count)
                    {
                        retrenchments.RemoveRange(retrenchmentData.Count, retrenchments.Count - retrenchmentData.Count);
                    }

                    if (retrenchmentInputPage.Index < 0 || !(retrenchmentInputPage.Index < retrenchments.Count))
                    {
                        retrenchmentInputPage.Index = retrenchments.Count;
                        retrenchments.Add(retrenchmentInputPage);
                    }

                    // Reuses the entry's existing timestamp field when there is one, so repeated
                    // saves keep a single timestamp per retrenchment instead of adding more.
                    var lastChanged = newRetrenchmentData.FirstOrDefault(o => o.TimeStamp != null);
                    if (lastChanged != null)
                    {
                        lastChanged.TimeStamp = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                    }
                    else
                    {
                        newRetrenchmentData.Add(new DisplayfieldModel { TimeStamp = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond });
                    }
                    var pageIndex = page.Index;
                    if (CheckRetrenchmentValues(newRetrenchmentData, pageIndex))
                    {
                        // The page keeps the list that is now stored in retrenchmentData.
                        retrenchmentInputPage.Values = newRetrenchmentData;

                        if (retrenchmentData.Count == retrenchmentInputPage.Index)
                        {
                            retrenchmentData.Add(newRetrenchmentData);
                        }
                        else
                        {
                            retrenchmentData[retrenchmentInputPage.Index] = newRetrenchmentData;
                        }

                        RefreshDisplay();
                        SaveData(retrenchmentInputPage);
                    }
                    else
                    {
                        throw new SaveDataException(Language.GetTextById(244, "Es gibt bereits Kürzungen für diesen Tag."));
                    }
                }
            }
            catch (SaveDataException ex)
            {
                page.ShouldRefresh = true;
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(page,
                    new Message
                    {
                        Title = "Fehler",
                        TitleId = 25,
                        Text = ex.Message,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    });
            }
        }

        /// <summary>
        /// Saves a km book page with the same slot handling as the drive times but without any
        /// check. Km readings and dates are validated in CheckInputs when the travel is submitted.
        /// </summary>
        void WriteKmBookData(SimpleInputPage page)
        {
            try
            {
                if (page is KmBookInputPage kmBookInputPage)
                {
                    List<DisplayfieldModel> newKmBookInputPage = kmBookInputPage.Values;

                    // When overwriting a km book entry previous added km book entries must be removed first
                    if (kmBookEntries.Count > kmBookData.Count)
                    {
                        kmBookEntries.RemoveRange(kmBookData.Count, kmBookEntries.Count - kmBookData.Count);
                    }

                    if (kmBookInputPage.Index < 0 || !(kmBookInputPage.Index < kmBookEntries.Count))
                    {
                        kmBookInputPage.Index = kmBookEntries.Count;
                        kmBookEntries.Add(kmBookInputPage);
                    }
                    // Every save appends a timestamp-only field in milliseconds. The display rows
                    // are ordered by it.
                    newKmBookInputPage.Add(new DisplayfieldModel { TimeStamp = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond });

                    kmBookInputPage.DataArray = newKmBookInputPage;

                    if (kmBookData.Count == kmBookInputPage.Index)
                    {
                        kmBookData.Add(newKmBookInputPage);
                    }
                    else
                    {
                        kmBookData[kmBookInputPage.Index] = newKmBookInputPage;
                    }

                    RefreshDisplay();
                    SaveData(page);
                }
                else
                {
                    throw new SaveDataException("Wrong InputPage Type");
                }
            }
            catch (SaveDataException ex)
            {
                if(page is InputPage input)
                {
                    input.ShouldRefresh = true;

                    Device.BeginInvokeOnMainThread(()=>
                    {
                        input.ContinueIsEnabled = true;
                        input.InputPanelIsEnabled = true;
                    });
                }

                Com.Sage.AllaRix.Reusable.Display.MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(page,
                    new Message
                    {
                        Title = "Fehler",
                        TitleId = 25,
                        Text = ex.Message,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    });
            }
        }

        /// <summary>
        /// Only on Android does the action sheet get the icon. iOS and every other platform get
        /// text only.
        /// </summary>
        private void AddToInternalActionSheetConfig(string text, Action action, string icon)
        {
            switch (Xamarin.Forms.Device.RuntimePlatform)
            {
                case "iOS":
                    actionSheetConfig.Add(text, action);
                    break;
                case "Android":
                    actionSheetConfig.Add(text, action, icon);
                    break;
                default:
                    actionSheetConfig.Add(text, action);
                    break;
            }
        }

        /// <summary>
        /// Loads a stored travel. Each stored entry goes into its data list with a null page slot,
        /// so its page is built only when it is opened or submitted. Kinds whose setting is
        /// "hidden" are not loaded, except that travel sections are loaded in every case.
        /// </summary>
        public void FillData(TravelItem item)
        {
            // HasDataChanged starts from the stored flag, so SaveData's comparison with
            // originalItem runs only while that flag is false.
            IsCheckedOut = item.IsCheckedOut;
            HasDataChanged = item.HasChangedFromNORTAFEN;
            originalItem = item;

            ImageSource = "travel_receipt_small.png";

            if (item.Accounting != null)
            {
                accountingData = item.Accounting;
            }

            // The status line is the item's own status text if there is one, then "rstatus" from
            // the accounting data of a checked-out travel, and otherwise the localized draft text.
            SubtitleLineTwo = item.StatusDescription ?? ((IsCheckedOut && accountingData != null) ? GetDisplayedValue(accountingData, "rstatus") : Language.GetTextById(417, "Entwurf"));
            
            if (item.TravelSections != null)
            {
                foreach (var travelSection in item.TravelSections)
                {
                    travelSectionsData.Add(travelSection);
                    travelSections.Add(null);
                }
            }

            if (SessionHandling.Instance.TravelSettings.TripTimesStatus != "hidden" && item.DriveTimes != null)
            {
                foreach (var driveTime in item.DriveTimes)
                {
                    driveTimeData.Add(driveTime);
                    driveTimes.Add(null);
                }
            }
            if (SessionHandling.Instance.TravelSettings.ExpensesStatus != "hidden" && item.ExpenseBills != null)
            {
                foreach (var expenseBill in item.ExpenseBills)
                {
                    expenseBillsData.Add(expenseBill);
                    expenseBills.Add(null);
                }
            }

            if (SessionHandling.Instance.TravelSettings.RetrenchmentStatus != "hidden" && item.Retrenchments != null)
            {
                foreach (var retrenchment in item.Retrenchments)
                {
                    retrenchmentData.Add(retrenchment);
                    retrenchments.Add(null);
                }
            }

            if (SessionHandling.Instance.TravelSettings.KMBookStatus != "hidden" && item.KmBookEntries != null)
            {
                foreach (var kmBook in item.KmBookEntries)
                {
                    kmBookData.Add(kmBook);
                    kmBookEntries.Add(null);
                }
            }
            else if (SessionHandling.Instance.TravelSettings.KMBookStatus == "hidden" && item.KmBookEntries != null)
            {
                // Clearing the item also clears originalItem's list, because both are the same
                // object, so SaveData later compares a hidden km book against an empty list.
                item.KmBookEntries.Clear();
            }

            if (travelSectionsData.Count > 0)
            {
                // The travel is sorted by the begin of its first section.
                SortDate = ExtractBeginDateTime(travelSectionsData[0]);
            }

            // This overload builds the rows from the item rather than from the lists filled above.
            RefreshDisplay(item);
        }

        /// <summary>
        /// Builds one bold Create button, which is handed to the display page's button list.
        /// </summary>
        protected override void RefreshButtonList()
        {
            autoTranslationButtons = new List<AutoTranslationButton>();

            var createButton = new AutoTranslationButton() { Text = "Erstellen", TextId = 47, FontSize = 16, FontAttributes = FontAttributes.Bold };
            createButton.Clicked += OnCreateClicked;

            autoTranslationButtons.Add(createButton);
        }
        private void OnCreateClicked(object sender, EventArgs e) => UserDialogs.Instance.ActionSheet(actionSheetConfig);

        /// <summary>
        /// These three refresh hooks stay empty. Heading texts and additional infos come from
        /// RefreshDisplayPageTextsFromTravelSections instead.
        /// </summary>
        protected override void RefreshAdditonalInfos()
        {
        }

        protected override void RefreshHeadingTexts()
        {
        }

        protected override void RefreshAccounting()
        {
            // Nothing to refresh
        }

        /// <summary>
        /// Builds the travel's summary page once, with toolbar items for accounting, forwarding and
        /// deleting. While expense pictures are missing, the list shows as loading.
        /// </summary>
        public override DetailPage DisplayPage
        {
            get
            {
                if (displayPage == null)
                {
                    // Started without waiting: it runs up to its first await and finishes later.
                    // By then displayPage is usually set, which its error path checks for.
                    GetPicturesOfTravel();

                    ToolbarItem accountingItem = null;
                    // The accounting edit button exists only when accounting is not "hidden".
                    if (SessionHandling.Instance.TravelSettings.AccountingStatus != "hidden")
                    {
                        accountingItem = new ToolbarItem
                        {
                            IconImageSource = "edit_white.png"
                        };
                        accountingItem.Clicked += async (o, s) => await EditAccountingInformation();
                    }

                    ToolbarItem forwardItem = new ToolbarItem
                    {
                        IconImageSource = "send_white.png"
                    };
                    // Confirm asks whether the travel should be forwarded. The question depends on
                    // the user's forward setting.
                    forwardItem.Clicked += Confirm;

                    if (displayListElements == null)
                    {
                        RefreshDisplayListElements();
                    }

                    if (headingTexts == null || additonalInfos == null)
                    {
                        RefreshDisplayPageTextsFromTravelSections();
                    }

                    displayPage = new RefundDisplayPage()
                    {
                        Title = Language.GetTextById(54, "Reise"),
                        ImageSource = "travel_receipt.png",
                        ImageHeight = 64,
                        AccountingItem = accountingItem,
                        ForwardItem = forwardItem,
                        HeadingTexts = headingTexts,
                        AdditionalInfos = additonalInfos,
                        SeperatorLineVisible = true,
                        ButtonList = autoTranslationButtons,
                        ListItems = displayListElements,
                        ListItemSelected = (int e) => ItemSelected(e),
                    };

                    // Deletion is offered to users who have the delete right, or in any case when
                    // the travel is not checked out. The same rule guards every delete button in
                    // this class.
                    if (SessionHandling.Instance.LoggedOnUser.HasRightToDeleteTravelAtNORTAFEN || !IsCheckedOut)
                    {
                        ToolbarItem deleteItem = new ToolbarItem
                        {
                            IconImageSource = "delete_white.png"
                        };
                        // The item is disabled first, so a second tap cannot start a second
                        // deletion.
                        deleteItem.Clicked += (sender, e) => { deleteItem.IsEnabled = false; Delete(sender, e); };
                        displayPage.DeleteItem = deleteItem;
                    }

                    // For a checked-out travel whose stored LastChanged was never set, leaving the
                    // page unlocks it. SaveData clears this action once it posts changes.
                    if(IsCheckedOut && originalItem.LastChanged == DateTime.MinValue)
                    {
                        displayPage.PoppedAction = async () => await Unlock();
                    }

                    // Fewer loaded pictures than bills means GetPicturesOfTravel has not finished,
                    // and it clears this flag when it has.
                    if (expenseBillsImages == null || expenseBillsImages.Count < expenseBillsData?.Count)
                    {
                        displayPage.IsListLoading = true;
                    }
                }

                return displayPage;
            }
        }

        /// <summary>
        /// Loads the expense pictures of this travel from "expense/Pictures". On a failed request
        /// it logs the error and, if the summary page exists, shows a message that pops the page.
        /// If the pictures cannot be applied, the travel is marked defective and deleted.
        /// </summary>
        private async void GetPicturesOfTravel()
        {
            List<ExpensePictureUserEntryModel> responseModel;
            try
            {
                var (pictureResponse, responseStatus) = await MiddlewareRequest.GetFromMiddleware<List<ExpensePictureUserEntryModel>>("expense/Pictures",
                    new ExpensePictureUriParameterModel
                    {
                        Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                        User = SessionHandling.Instance.LoggedOnUser.UserEMail,
                        Id = RefundId
                    });

                // Assigned before the status check so the second try block can use it. A non-OK
                // status then throws into the catch below.
                responseModel = pictureResponse;

                if (responseStatus != System.Net.HttpStatusCode.OK)
                {
                    throw new Exception("Failed picture loading");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                if (displayPage != null)
                {
                    if (Xamarin.Forms.Application.Current.MainPage is MasterDetailPage master && master.Detail is NavigationPage navigationPage)
                    {
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(navigationPage,
                        new Message
                        {
                            Title = "Fehler",
                            TitleId = 25,
                            Text = "Bilddatein der Spesen konnten nicht geladen werden.",
                            TextId = 135,
                            ConfirmText = "OK",
                            ConfirmTextId = 24
                        }, () => navigationPage.PopAsync()); ;
                    }
                }
                return;
            }

            try
            {
                // Only the first response entry is used. An empty response list makes the index
                // access throw, which takes the catch path below.
                FillPictures(responseModel[0]?.Item);

                if (displayPage != null)
                {
                    displayPage.IsListLoading = false;
                }
            }
            catch (Exception ex)
            {
                isDefected = true;
                Logger.Error(ex);
                Delete(displayPage);
            }
        }

        /// <summary>
        /// Builds the travel form of the expense bill page. Only a new bill, index -1, gets the
        /// section picker. Its continue action writes the bill into the base lists, rebuilds the
        /// rows and saves.
        /// </summary>
        protected override ExpenseBillInputPage CreateExpenseBillPage(int index)
        {
            var expenseInputPage = new ExpenseBillInputForTravelPage
            {
                Title = Language.GetTextById(50, "Spesenbeleg"),
                Index = index
            };
            expenseInputPage.FailElementSuccessAction = () => ShowRequiredFieldsError(expenseInputPage);

            if (SessionHandling.Instance.LoggedOnUser.HasRightToDeleteTravelAtNORTAFEN || !IsCheckedOut)
            {
                expenseInputPage.DeleteItem = new ToolbarItem
                {
                    IconImageSource = "delete_white.png"
                };
                expenseInputPage.DeleteItem.Clicked += (sender, args) => { expenseInputPage.DeleteItem.IsEnabled = false; Delete(expenseInputPage); };
            }

            if (index == -1)
            {
                expenseInputPage.SectionData = GetSectionsInfoForPicker();
            }
            expenseInputPage.ActionToContinue = (page) =>
            {
                WriteIntoBillsData(expenseInputPage);
                RefreshDisplay();
                SaveData(expenseInputPage);
            };
            return expenseInputPage;
        }

        /// <summary>
        /// Row 0 opens the list of travel sections and row 1 the list of retrenchments. All other
        /// rows are typed rows that open their entry by its index within its own kind.
        /// </summary>
        private async void ItemSelected(int e)
        {
            if (Xamarin.Forms.Application.Current.MainPage is MasterDetailPage master && master.Detail is NavigationPage navigationPage)
            {
                if (e == 0)
                {
                    Device.BeginInvokeOnMainThread(() => navigationPage.PushAsync(StandardListPageFactory
                        .CreateTravelSectionListPage(travelSectionsData, OpenTravelSection, CreateNewTravelSectionInputPage)));
                }
                // For row 0 the else branch below also runs, but row 0 is a plain
                // StandardListElement, so the cast gives null and nothing more happens.
                if (e == 1)
                {
                    Action<AutoTranslationButton> newItemAction = null;
                    // With retrenchments "hidden" the list page gets no new-item action.
                    if (SessionHandling.Instance.TravelSettings.RetrenchmentStatus != "hidden")
                    {
                        newItemAction = CreateNewRetrenchmentInputPage;
                    }

                    Device.BeginInvokeOnMainThread(() => navigationPage.PushAsync(StandardListPageFactory
                        .CreateRetrenchmentsListPage(retrenchmentData, OpenRetrenchment, GetTimeStamp, newItemAction)));
                }
                else
                {
                    var element = displayListElements[e] as TypedListElement;
                    if (element != null)
                    {
                        switch (element.ElemType)
                        {
                            case TypedListElement.ElementType.Drivetime:
                                await OpenDrivetime(element.Index);
                                break;
                            case TypedListElement.ElementType.Expense:
                                await OpenExpenseBill(element.Index);
                                break;
                            case TypedListElement.ElementType.KmBook:
                                await OpenKmBook(element.Index);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens an expense bill page: a built travel page is loaded if that has not worked yet,
        /// and otherwise only gets its delete button back. A missing page is taken from
        /// ExpenseBillInputPage for the selected index.
        /// </summary>
        async Task OpenExpenseBill(int index)
        {
            // Set before ExpenseBillInputPage is read, so that page is made for this bill.
            selectedExpenseBillIndex = index;
            if (Xamarin.Forms.Application.Current.MainPage is MasterDetailPage master && master.Detail is NavigationPage navigationPage)
            {
                ExpenseBillInputPage chosenExpenseBill = expenseBills[selectedExpenseBillIndex];
                if (chosenExpenseBill is ExpenseBillInputForTravelPage expenseBillInputForTravelPage)
                {
                    if (expenseBillInputForTravelPage.LoadingWorked == false)
                    {
                        await expenseBillInputForTravelPage.Init(expenseBillsData[selectedExpenseBillIndex], expenseBillsImages[selectedExpenseBillIndex], HandlePageLoadingError);
                    }
                    else
                    {
                        // An empty toolbar gets the stored delete item back, if the page has one.
                        if (expenseBillInputForTravelPage.ToolbarItems.Count == 0)
                        {
                            if (expenseBillInputForTravelPage.DeleteItem != null)
                            {
                                expenseBillInputForTravelPage.ToolbarItems.Add(expenseBillInputForTravelPage.DeleteItem);
                            }
                        }
                    }
                }
                else
                {
                    //use this either to create new or continue editing later added expense bill
                    var expenseBillInputPage = ExpenseBillInputPage as ExpenseBillInputForTravelPage;

                    await expenseBillInputPage.Init(expenseBillsData[selectedExpenseBillIndex], expenseBillsImages[selectedExpenseBillIndex], HandlePageLoadingError);

                    chosenExpenseBill = expenseBillInputPage;
                }

                Device.BeginInvokeOnMainThread(async () => await PushToStackWithRefreshOnPopAsync(chosenExpenseBill, navigationPage));
            }
        }

        /// <summary>
        /// Opens a section page. A built page is loaded if that has not worked yet. A missing one
        /// comes from the TravelSectionInputPage property, which stores it in the slot for this
        /// index.
        /// </summary>
        async void OpenTravelSection(int index)
        {
            // Also used by DeleteTravelSection to know which section to remove.
            selectedTravelSection = index;
            if (Xamarin.Forms.Application.Current.MainPage is MasterDetailPage master && master.Detail is NavigationPage navigationPage)
            {
                var chosenTravelSection = travelSections[index];
                if (chosenTravelSection != null)
                {
                    if (chosenTravelSection.LoadingWorked == false)
                    {
                        await chosenTravelSection.Init("", travelSectionsData[index], HandlePageLoadingError);
                    }
                }
                else
                {
                    chosenTravelSection = TravelSectionInputPage;
                    await chosenTravelSection.Init("", travelSectionsData[index], HandlePageLoadingError);
                }

                // Runs on every open, so the delete button follows the current number of sections.
                AddDeleteButtonIfLastTravelSection(index, chosenTravelSection);

                Device.BeginInvokeOnMainThread(async () => await PushToStackWithRefreshOnPopAsync(chosenTravelSection, navigationPage));
            }
        }

        /// <summary>
        /// The one-argument call binds to the overload without an optional parameter, so this does
        /// not recurse. The callback is queued after the push, and CheckInputs uses it to show a
        /// message on the opened page.
        /// </summary>
        private void OpenRetrenchment(int index, Action callback = null)
        {
            OpenRetrenchment(index);
            Device.BeginInvokeOnMainThread(() =>
            {
                callback?.Invoke();
            });
        }

        /// <summary>
        /// Opens a retrenchment page. A built page gets a delete button if its toolbar is empty and
        /// deletion is allowed. A missing page is built with the trip bounds and stored in its
        /// slot. Retrenchment pages are not given an Init call.
        /// </summary>
        private void OpenRetrenchment(int index)
        {
            if (Xamarin.Forms.Application.Current.MainPage is MasterDetailPage master && master.Detail is NavigationPage navigationPage)
            {
                var chosenRetrenchment = retrenchments[index];
                if (chosenRetrenchment != null)
                {
                    if (chosenRetrenchment.ToolbarItems?.Count == 0 && (SessionHandling.Instance.LoggedOnUser.HasRightToDeleteTravelAtNORTAFEN || !IsCheckedOut))
                    {
                        var deleteItem = new ToolbarItem
                        {
                            IconImageSource = "delete_white.png"
                        };
                        chosenRetrenchment.ToolbarItems.Add(deleteItem);
                        deleteItem.Clicked += (sender, args) => { deleteItem.IsEnabled = false; Delete(chosenRetrenchment); };
                    }
                }
                else
                {
                    var timespan = GetTravelTimespan();
                    chosenRetrenchment = new RetrenchmentInputPage(this)
                    {
                        Index = index,
                        MinimumDate = timespan.Item1,
                        MaximumDate = timespan.Item2,
                        Values = new List<DisplayfieldModel>(retrenchmentData[index]),
                        ActionToContinue = WriteRetrenchment
                    };

                    if (SessionHandling.Instance.LoggedOnUser.HasRightToDeleteTravelAtNORTAFEN || !IsCheckedOut)
                    {
                        var deleteItem = new ToolbarItem
                        {
                            IconImageSource = "delete_white.png"
                        };
                        chosenRetrenchment.ToolbarItems.Add(deleteItem);
                        deleteItem.Clicked += (sender, args) => { deleteItem.IsEnabled = false; Delete(chosenRetrenchment); };
                    }

                    retrenchments[index] = chosenRetrenchment;
                }
                Device.BeginInvokeOnMainThread(async () => await PushToStackWithRefreshOnPopAsync(chosenRetrenchment, navigationPage));
            }
        }

        /// <summary>
        /// Opens a drive time page. A built page gets a delete button when needed and is loaded if
        /// that has not worked yet, otherwise FinishDriveTime is called on it. A missing page is
        /// built, stored in its slot and loaded with the stored data.
        /// </summary>
        private async Task OpenDrivetime(int index)
        {
            if (Xamarin.Forms.Application.Current.MainPage is MasterDetailPage master && master.Detail is NavigationPage navigationPage)
            {
                var chosenDrivetime = driveTimes[index];
                if (chosenDrivetime != null)
                {
                    if (chosenDrivetime.ToolbarItems?.Count == 0 && (SessionHandling.Instance.LoggedOnUser.HasRightToDeleteTravelAtNORTAFEN || !IsCheckedOut))
                    {
                        var deleteItem = new ToolbarItem
                        {
                            IconImageSource = "delete_white.png"
                        };
                        chosenDrivetime.ToolbarItems.Add(deleteItem);
                        deleteItem.Clicked += (sender, args) => { deleteItem.IsEnabled = false; Delete(chosenDrivetime); };
                    }
                    if (chosenDrivetime.LoadingWorked == false)
                    {
                        await chosenDrivetime.Init("", driveTimeData[index], HandlePageLoadingError, false);
                    }
                    else
                    {
                        chosenDrivetime.FinishDriveTime();
                    }
                }
                else
                {
                    chosenDrivetime = new DrivetimeInputPage
                    {
                        ActionToContinue = WriteDriveTimeData,
                        Index = index,
                        Title = Language.GetTextById(233, "Lenk- / Reisezeit")
                    };

                    if (SessionHandling.Instance.LoggedOnUser.HasRightToDeleteTravelAtNORTAFEN || !IsCheckedOut)
                    {
                        var deleteItem = new ToolbarItem
                        {
                            IconImageSource = "delete_white.png"
                        };
                        chosenDrivetime.ToolbarItems.Add(deleteItem);
                        deleteItem.Clicked += (sender, args) => { deleteItem.IsEnabled = false; Delete(chosenDrivetime); };
                    }
                    chosenDrivetime.FailElementSuccessAction = () => ShowRequiredFieldsError(chosenDrivetime);
                    // Stored before Init is awaited, so later opens reuse this page.
                    driveTimes[index] = chosenDrivetime;

                    await chosenDrivetime.Init("", driveTimeData[index], HandlePageLoadingError, false);
                }
                Device.BeginInvokeOnMainThread(async () => await PushToStackWithRefreshOnPopAsync(chosenDrivetime, navigationPage));
            }
        }

        /// <summary>
        /// Unlike the other open methods, this one accepts an index past the end of the lists and
        /// then builds a page without data. CheckInputs calls it with indexes taken from the page
        /// list.
        /// </summary>
        private async Task OpenKmBook(int index)
        {
            if (Xamarin.Forms.Application.Current.MainPage is MasterDetailPage master && master.Detail is NavigationPage navigationPage)
            {
                // Guards against an empty or shorter page list instead of indexing it directly.
                KmBookInputPage chosen = (kmBookEntries.Count > 0 && index < kmBookEntries.Count) ? kmBookEntries[index] : null;
                if (chosen != null)
                {
                    if (chosen.ToolbarItems?.Count == 0 && (SessionHandling.Instance.LoggedOnUser.HasRightToDeleteTravelAtNORTAFEN || !IsCheckedOut))
                    {
                        var deleteItem = new ToolbarItem
                        {
                            IconImageSource = "delete_white.png"
                        };
                        deleteItem.Clicked += (sender, args) => { deleteItem.IsEnabled = false; Delete(chosen); };
                        chosen.ToolbarItems.Add(deleteItem);
                    }
                    if (chosen.LoadingWorked == false)
                    {
                        await chosen.Init("reise", kmBookData[index], HandlePageLoadingError);
                    }

                }
                else
                {
                    chosen = new KmBookInputPage
                    {
                        ActionToContinue = WriteKmBookData,
                        Index = index,
                        Title = Language.GetTextById(49, "Kilometerbuch")
                    };
                    chosen.FailElementSuccessAction = () => ShowRequiredFieldsError(chosen);
                    if (SessionHandling.Instance.LoggedOnUser.HasRightToDeleteTravelAtNORTAFEN || !IsCheckedOut)
                    {
                        var deleteItem = new ToolbarItem
                        {
                            IconImageSource = "delete_white.png"
                        };
                        deleteItem.Clicked += (sender, args) => { deleteItem.IsEnabled = false; Delete(chosen); };
                        chosen.ToolbarItems.Add(deleteItem);
                    }
                    // A loaded entry's placeholder slot gets the page. Otherwise the page is appended.
                    if (index >= 0 && index < kmBookEntries.Count)
                    {
                        kmBookEntries[index] = chosen;
                    }
                    else
                    {
                        kmBookEntries.Add(chosen);
                    }
                    // "reise" is passed as the first Init argument. An index without stored data
                    // gives an empty page.
                    await chosen.Init("reise", (kmBookData.Count > 0 && index < kmBookData.Count) ? kmBookData[index] : null, HandlePageLoadingError);
                }
                Device.BeginInvokeOnMainThread(async () => await PushToStackWithRefreshOnPopAsync(chosen, navigationPage));
            }
        }

        /// <summary>
        /// Only the last section can be deleted, and never the first one, so the remaining sections
        /// stay back to back. Example: with three sections only index 2 shows delete, and with one
        /// section none does.
        /// </summary>
        private void AddDeleteButtonIfLastTravelSection(int index, TravelSectionInputPage chosenTravelSection)
        {
            chosenTravelSection.ToolbarItems.Clear();
            if (index > 0 && index == travelSections.Count - 1 && chosenTravelSection.DeleteItem != null)
            {
                chosenTravelSection.ToolbarItems.Add(chosenTravelSection.DeleteItem);
            }
        }

        /// <summary>
        /// Builds the summary rows from a stored item: two header rows with counts, then one typed
        /// row per drive time, expense bill and km book entry. Each row's Index is its position
        /// within its own kind, which is what the Open methods expect.
        /// </summary>
        private void RefreshDisplayListElements(TravelItem modelData)
        {
            // The counts are set as parameter 1 of texts 318 and 319 before the texts are read, so
            // the headers show them.
            Language.UpdateParameterForTranslation(318, 1, travelSectionsData.Count.ToString());
            Language.UpdateParameterForTranslation(319, 1, retrenchmentData.Count.ToString());
            var displayListElements = new List<StandardListElement>
            {
                new StandardListElement { Title = Language.GetTextById(318, "Reiseabschnitte"), ImageSource = App.TravelsectionImage },
                new StandardListElement { Title = Language.GetTextById(319, "Kürzungen"), ImageSource = "meal.png" },
            };

            // i restarts at -1 before each kind, so the row indexes start at 0 for every kind.
            int i = -1;
            if (SessionHandling.Instance.TravelSettings.TripTimesStatus != "hidden" && modelData.DriveTimes != null)
            {
                foreach (var driveTimeDaten in modelData.DriveTimes)
                {
                    i = i + 1;
                    // The subtitle takes the form "<datvon>, <zeitvon> - <datbis>, <zeitbis>", and
                    // an empty time leaves out its ", time" part.
                    var datvon = GetDisplayedValue(driveTimeDaten, "datvon");
                    var zeitvon = GetDisplayedValue(driveTimeDaten, "zeitvon");
                    if (!zeitvon.IsNullOrEmpty())
                    {
                        datvon = datvon + ", " + zeitvon;
                    }
                    datvon = datvon + " - " + GetDisplayedValue(driveTimeDaten, "datbis");
                    var zeitbis = GetDisplayedValue(driveTimeDaten, "zeitbis");
                    if (!zeitbis.IsNullOrEmpty())
                    {
                        datvon = datvon + ", " + zeitbis;
                    }
                    displayListElements.Add(new TypedListElement
                    {
                        ImageSource = "lzrz_large.png",
                        ElemType = TypedListElement.ElementType.Drivetime,
                        Index = i,
                        Title = GetDisplayedValue(driveTimeDaten, "art"),
                        Subtitle = datvon,
                        TimeStamp = GetTimeStamp(driveTimeDaten)
                    });
                }
                i = -1;
            }

            if (SessionHandling.Instance.TravelSettings.ExpensesStatus != "hidden" && modelData.ExpenseBills != null)
            {
                foreach (var expenseBillData in modelData.ExpenseBills)
                {
                    i = i + 1;
                    var expenseElement = new TypedListElement()
                    {
                        ImageSource = "expense_receipt.png",
                        ElemType = TypedListElement.ElementType.Expense,
                        Index = i,
                        TimeStamp = GetTimeStamp(expenseBillData)
                    };
                    var category = GetValue(expenseBillData, "kategorie");
                    var conversionRate = FindConversionRate(expenseBillData);
                    // For "spesen" bills the amount in "betrag" is shown divided by the conversion
                    // rate. When "betrag" is missing or 0, "satz" times "anzahl" is shown instead.
                    // Example: "24,00" and "3" give 72, and with rate 1 that is 72 formatted as
                    // currency.
                    if (string.Equals(category, "spesen"))
                    {
                        expenseElement.Title = GetDisplayedValue(expenseBillData, "spesa");
                        var amount = GetDisplayedValue(expenseBillData, "betrag");
                        // de-DE reads the comma as the decimal mark, so "12,50" is 12.5.
                        // NumberStyles.Any also accepts the dot grouping in "1.234,50".
                        if (double.TryParse(amount, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CreateSpecificCulture("de-DE"), out var value) && value != 0)
                        {
                            // With a rate of 0 or less no amount is shown, which also avoids
                            // dividing by zero.
                            if (conversionRate > 0)
                            {
                                expenseElement.InfoToTheRight = CurrencyValueListElement.FormatAsCurrency(value / conversionRate);
                            }
                        }
                        else
                        {
                            var dailyRate =  GetDisplayedValue(expenseBillData, "satz");
                            var quantity = GetDisplayedValue(expenseBillData, "anzahl");
                            if (double.TryParse(dailyRate, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CreateSpecificCulture("de-DE"), out var rate)
                                && double.TryParse(quantity, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CreateSpecificCulture("de-DE"), out var qty))
                            {
                                var sum = rate * qty;
                                if(conversionRate > 0)
                                {
                                    expenseElement.InfoToTheRight = CurrencyValueListElement.FormatAsCurrency(sum / conversionRate);
                                }
                            }
                        }
                    }
                    else
                    { 
                        // Other categories show the sum of every field whose name starts with
                        // "wert". Example: "10,00" and "5,50" give 15.5. When none of them parse,
                        // the amount is empty.
                        expenseElement.Title = GetDisplayedValue(expenseBillData, "kategorie");
                        var value = 0.0;
                        var any = false;
                        foreach (var model in expenseBillData.Where(x => x.Name != null && x.Name.StartsWith("wert")))
                        {
                            if (double.TryParse(model.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CreateSpecificCulture("de-DE"), out var val))
                            {
                                any = true;
                                value += val;
                            }
                        }
                        if (conversionRate > 0)
                        {
                            expenseElement.InfoToTheRight = any ? CurrencyValueListElement.FormatAsCurrency(value / conversionRate) : "";
                        }
                    }
                    expenseElement.Subtitle = GetDisplayedValue(expenseBillData, "besch");
                    displayListElements.Add(expenseElement);
                }
                i = -1;
            }

            // Not checked against the km book setting here, because FillData clears stored entries
            // when that setting is "hidden".
            if (modelData.KmBookEntries != null)
            {
                foreach (var kmBookDaten in modelData.KmBookEntries)
                {
                    i = i + 1;
                    var typedElement = new TypedListElement()
                    {
                        ImageSource = "kilometerbuch.png",
                        ElemType = TypedListElement.ElementType.KmBook,
                        Index = i,
                        TimeStamp = GetTimeStamp(kmBookDaten)
                    };
                    typedElement.Title = Language.GetTextById(49, "Kilometerbuch");
                    typedElement.Subtitle = GetDisplayedValue(kmBookDaten, "abfahrtd");
                    // The driven kilometres are set as parameter 1 of text 320, which then becomes
                    // the value on the right of the row.
                    Language.UpdateParameterForTranslation(320, 1, GetTravelledKmBook(kmBookDaten).ToString());
                    typedElement.InfoToTheRight = Language.GetTextById(320, "");
                    displayListElements.Add(typedElement);
                }
            }
            // Puts the newest typed rows first, after the two header rows.
            displayListElements = SortListElements(displayListElements);

            this.displayListElements = displayListElements;
        }

        /// <summary>
        /// Builds the same rows from the in-memory lists. It runs after every save and deletion.
        /// Unlike the overload for a stored item, it reads the raw "kategorie" value and can take
        /// the subtitle from "bemerk".
        /// </summary>
        private void RefreshDisplayListElements()
        {
            Language.UpdateParameterForTranslation(318, 1, travelSectionsData.Count.ToString());
            Language.UpdateParameterForTranslation(319, 1, retrenchmentData.Count.ToString());
            var displayListElements = new List<StandardListElement>
            {
                new StandardListElement { Title = Language.GetTextById(318, "Reiseabschnitte"), ImageSource = App.TravelsectionImage },
                new StandardListElement { Title = Language.GetTextById(319, "Kürzungen"), ImageSource = "meal.png" },
            };

            int i = -1;
            foreach (var driveTimeDaten in driveTimeData)
            {
                i = i + 1;
                var datvon = GetDisplayedValue(driveTimeDaten, "datvon");
                var zeitvon = GetDisplayedValue(driveTimeDaten, "zeitvon");
                if (!string.IsNullOrEmpty(zeitvon))
                {
                    datvon = datvon + ", " + zeitvon;
                }
                datvon = datvon + " - " + GetDisplayedValue(driveTimeDaten, "datbis");
                var zeitbis = GetDisplayedValue(driveTimeDaten, "zeitbis");
                if (!string.IsNullOrEmpty(zeitbis))
                {
                    datvon = datvon + ", " + zeitbis;
                }
                displayListElements.Add(new TypedListElement
                {
                    ImageSource = "lzrz_large.png",
                    ElemType = TypedListElement.ElementType.Drivetime,
                    Index = i,
                    Title = GetDisplayedValue(driveTimeDaten, "art"),
                    Subtitle = datvon,
                    TimeStamp = GetTimeStamp(driveTimeDaten)
                });
            }

            i = -1;
            foreach (var expenseBillData in expenseBillsData)
            {
                i = i + 1;
                var expenseElement = new TypedListElement
                {
                    ImageSource = "expense_receipt.png",
                    ElemType = TypedListElement.ElementType.Expense,
                    Index = i,
                    TimeStamp = GetTimeStamp(expenseBillData)
                };
                var category = FindModel(expenseBillData, "kategorie")?.Value;
                var conversionRate = FindConversionRate(expenseBillData);
                if (string.Equals(category, "spesen"))
                {
                    expenseElement.Title = GetDisplayedValue(expenseBillData, "spesa");
                    var amount = GetDisplayedValue(expenseBillData, "betrag");
                    if (double.TryParse(amount, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CreateSpecificCulture("de-DE"), out var value) && value != 0)
                    {
                        if (conversionRate > 0)
                        {
                            expenseElement.InfoToTheRight = CurrencyValueListElement.FormatAsCurrency(value / conversionRate);
                        }
                    }
                    else
                    {
                        var dailyRate = GetDisplayedValue(expenseBillData, "satz");
                        var quantity = GetDisplayedValue(expenseBillData, "anzahl");
                        if (double.TryParse(dailyRate, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CreateSpecificCulture("de-DE"), out var rate)
                            && double.TryParse(quantity, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CreateSpecificCulture("de-DE"), out var qty))
                        {
                            var sum = rate * qty;
                            if (conversionRate > 0)
                            {
                                expenseElement.InfoToTheRight = CurrencyValueListElement.FormatAsCurrency(sum / conversionRate);
                            }
                        }
                    }
                }
                else
                {
                    expenseElement.Title = GetDisplayedValue(expenseBillData, "kategorie");
                    var value = 0.0;
                    var any = false;
                    foreach (var model in expenseBillData.Where(x => x.Name != null && x.Name.StartsWith("wert")))
                    {
                        if (double.TryParse(model.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CreateSpecificCulture("de-DE"), out var val))
                        {
                            any = true;
                            value += val;
                        }
                    }
                    if (conversionRate > 0)
                    {
                        expenseElement.InfoToTheRight = any ? CurrencyValueListElement.FormatAsCurrency(value / conversionRate) : "";
                    }
                }
                var description = GetDisplayedValue(expenseBillData, "besch");
                // "besch" is used unless it is empty or equal to the title, in which case "bemerk"
                // is used. Example: title "Taxi" and "besch" also "Taxi" give the "bemerk" text.
                expenseElement.Subtitle = (!string.IsNullOrEmpty(description) && expenseElement.Title != description) ? GetDisplayedValue(expenseBillData, "besch") : GetDisplayedValue(expenseBillData, "bemerk");
                displayListElements.Add(expenseElement);
            }

            i = -1;
            foreach (var kmBookDaten in kmBookData)
            {
                i = i + 1;
                var typedElement = new TypedListElement()
                {
                    ImageSource = "kilometerbuch.png",
                    ElemType = TypedListElement.ElementType.KmBook,
                    Index = i,
                    TimeStamp = GetTimeStamp(kmBookDaten)
                };
                typedElement.Title = Language.GetTextById(49, "Kilometerbuch");
                typedElement.Subtitle = GetDisplayedValue(kmBookDaten, "abfahrtd");
                Language.UpdateParameterForTranslation(320, 1, GetTravelledKmBook(kmBookDaten).ToString());
                typedElement.InfoToTheRight = Language.GetTextById(320, "");
                displayListElements.Add(typedElement);
            }

            displayListElements = SortListElements(displayListElements);

            this.displayListElements = displayListElements;
        }

        /// <summary>
        /// Sorts by TimeStamp, highest first: 100, 300 and 200 become 300, 200, 100. A row with
        /// timestamp 0 compares equal to any other row. List.Sort is not stable, so rows that
        /// compare equal may change places.
        /// </summary>
        private List<StandardListElement> SortListElements(List<StandardListElement> listElements)
        {
            // The two header rows stay in front. Only the entries after them are sorted.
            listElements.Sort(2, listElements.Count - 2, Comparer<StandardListElement>.Create(delegate (StandardListElement x, StandardListElement y)
            {
                if (x is TypedListElement t1 && y is TypedListElement t2)
                {
                    if (t1.TimeStamp == 0 || t2.TimeStamp == 0)
                    {
                        return 0;
                    }
                    return t2.TimeStamp.CompareTo(t1.TimeStamp);
                }
                return 0;
            }));
            return listElements;
        }

        /// <summary>
        /// One picker entry per section, with its begin date, begin time and country code. Sections
        /// missing any of the three are left out. FindCorrespondingExpenseBillIndices later ties
        /// bills to sections through these same three values.
        /// </summary>
        private List<TravelSectionPickerElement> GetSectionsInfoForPicker()
        {
            var pickerData = new List<TravelSectionPickerElement>();

            for (int i = 0; i < travelSectionsData.Count; i++)
            {
                var date = travelSectionsData[i].FirstOrDefault(x => "datvon" == x.Name)?.Value;
                var time = travelSectionsData[i].FirstOrDefault(x => "zeitvon" == x.Name)?.Value;
                var countryCode = "";
                var country = "";
                var countryModel = FindModel(travelSectionsData[i], "land");
                if (countryModel != null)
                {
                    country = countryModel.DisplayValue;
                    countryCode = countryModel.Value;
                }
                else
                {
                    //posssibly, this element in travelSectionsData was prefilled by a former element, which probably does not contain ,land' yet
                    countryCode = SessionHandling.Instance?.LoggedOnUser?.TripCountry;
                    country = SessionHandling.Instance?.LoggedOnUser?.TripCountryDescription;
                }

                // The title looks like "<date> , <country> <time>".
                var pickerLabel = new TravelSectionPickerElement
                {
                    Date = date,
                    TimeFrom = time,
                    Country = countryCode,
                    CountryDisplay = country,
                    Title = date + " , " + country + " " + time

                };
                if (!string.IsNullOrEmpty(pickerLabel.Date) && !string.IsNullOrEmpty(pickerLabel.TimeFrom) && !string.IsNullOrEmpty(pickerLabel.Country))
                {
                    pickerData.Add(pickerLabel);
                }
            }

            return pickerData;
        }

        /// <summary>
        /// Sets the heading texts, the title, the subtitle and the "Von:"/"Bis:" infos from the
        /// sections. The route joins every non-empty "ziel" with " - ", so "A", empty, "C" give "A
        /// - C". With no sections the earlier values stay as they are.
        /// </summary>
        void RefreshDisplayPageTextsFromTravelSections()
        {
            if (travelSectionsData.Count > 0)
            {
                headingTexts = new List<string>();
                string travelRoute = "";
                foreach (var travelSection in travelSectionsData)
                {
                    string destination = GetDisplayedValue(travelSection, "ziel");
                    if (!string.IsNullOrEmpty(destination))
                    {
                        if (string.IsNullOrEmpty(travelRoute))
                        {
                            travelRoute = destination;
                        }
                        else
                        {
                            travelRoute = travelRoute + " - " + destination;
                        }
                    }
                }

                // The first section's "zweck" becomes the title. Without it the localized default
                // title is used, and the route becomes the heading.
                var travelPurpose = GetDisplayedValue(travelSectionsData[0], "zweck");
                if (string.IsNullOrEmpty(travelPurpose))
                {
                    Title = Language.GetTextById(54, "Reise");
                    if (string.IsNullOrEmpty(travelRoute))
                    {
                        headingTexts.Add(Language.GetTextById(54, "Reise"));
                    }
                    else
                    {
                        headingTexts.Add(travelRoute);
                        Subtitle = travelRoute;
                    }
                }
                else
                {
                    Title = travelPurpose;
                    headingTexts.Add(travelPurpose);
                    if (!string.IsNullOrEmpty(travelRoute))
                    {
                        headingTexts.Add(travelRoute);
                        Subtitle = travelRoute;
                    }
                }

                // The trip range runs from the first section's begin to the last section's end.
                var datvon = GetDisplayedValue(travelSectionsData[0], "datvon");
                var zeitvon = GetDisplayedValue(travelSectionsData[0], "zeitvon");
                var datbis = GetDisplayedValue(travelSectionsData[travelSectionsData.Count - 1], "datbis");
                var zeitbis = GetDisplayedValue(travelSectionsData[travelSectionsData.Count - 1], "zeitbis");
                if (!string.IsNullOrEmpty(datvon))
                {
                    string startDateTime = string.IsNullOrEmpty(zeitvon) ? datvon : datvon + ", " + zeitvon;
                    var completeDateTimeString = startDateTime;

                    additonalInfos = new List<AdditonalInfo>
                    {
                        new AdditonalInfo { Label = Language.GetTextById(186, "Von:"), Value = startDateTime }
                    };

                    // startDateTime is reused for the end. An empty end date shows the localized
                    // "offen" text, so an open trip reads "<begin> - offen".
                    startDateTime = string.IsNullOrEmpty(datbis) ? Language.GetTextById(188, "offen") : string.IsNullOrEmpty(zeitbis) ? datbis : datbis + ", " + zeitbis;

                    completeDateTimeString = completeDateTimeString + " - " + startDateTime;

                    additonalInfos.Add(new AdditonalInfo { Label = Language.GetTextById(187, "Bis:"), Value = startDateTime });

                    // Subtitle is only set here, never cleared, so the range is used only while no
                    // route or earlier value has set it.
                    if (string.IsNullOrEmpty(Subtitle))
                    {
                        Subtitle = completeDateTimeString;
                    }
                }
            }
        }

        /// <summary>
        /// The same texts, built from a stored item for FillData.
        /// </summary>
        void RefreshDisplayPageTextsFromTravelSections(TravelItem travelItemsModel)
        {
            if (travelItemsModel.TravelSections.Count > 0)
            {
                headingTexts = new List<string>();
                string travelRoute = "";
                foreach (var travelSection in travelItemsModel.TravelSections)
                {
                    string destination = GetDisplayedValue(travelSection, "ziel");
                    if (!destination.IsNullOrEmpty())
                    {
                        if (travelRoute.IsNullOrEmpty())
                        {
                            travelRoute = destination;
                        }
                        else
                        {
                            travelRoute = travelRoute + " - " + destination;
                        }
                    }
                }

                var travelPurpose = GetDisplayedValue(travelItemsModel.TravelSections[0], "zweck");
                if (travelPurpose.IsNullOrEmpty())
                {
                    Title = Language.GetTextById(54, "Reise");
                    if (travelRoute.IsNullOrEmpty())
                    {
                        headingTexts.Add(Language.GetTextById(54, "Reise"));
                    }
                    else
                    {
                        headingTexts.Add(travelRoute);
                        Subtitle = travelRoute;
                    }
                }
                else
                {
                    Title = travelPurpose;
                    headingTexts.Add(travelPurpose);
                    if (!travelRoute.IsNullOrEmpty())
                    {
                        headingTexts.Add(travelRoute);
                        Subtitle = travelRoute;
                    }
                }

                var datvon = GetDisplayedValue(travelItemsModel.TravelSections[0], "datvon");
                var zeitvon = GetDisplayedValue(travelItemsModel.TravelSections[0], "zeitvon");
                var datbis = GetDisplayedValue(travelItemsModel.TravelSections[travelItemsModel.TravelSections.Count - 1], "datbis");
                var zeitbis = GetDisplayedValue(travelItemsModel.TravelSections[travelItemsModel.TravelSections.Count - 1], "zeitbis");
                if (!datvon.IsNullOrEmpty())
                {
                    string startDateTime = zeitvon.IsNullOrEmpty() ? datvon : datvon + ", " + zeitvon;
                    var completeDateTimeString = startDateTime;

                    additonalInfos = new List<AdditonalInfo>
                    {
                        new AdditonalInfo { Label = Language.GetTextById(186, "Von:"), Value = startDateTime }
                    };

                    startDateTime = datbis.IsNullOrEmpty() ? Language.GetTextById(188, "offen") : zeitbis.IsNullOrEmpty() ? datbis : datbis + ", " + zeitbis;

                    completeDateTimeString = completeDateTimeString + " - " + startDateTime;

                    additonalInfos.Add(new AdditonalInfo { Label = Language.GetTextById(187, "Bis:"), Value = startDateTime });
                    if (Subtitle.IsNullOrEmpty())
                    {
                        Subtitle = completeDateTimeString;
                    }
                }
            }
        }

        /// <summary>
        /// Shows one of two confirmation texts, chosen by the user's forward setting, through the
        /// base ConfirmForward.
        /// </summary>
        void Confirm(object sender, EventArgs e)
        {
            if (SessionHandling.Instance?.LoggedOnUser != null)
            {
                ConfirmForward(SessionHandling.Instance.LoggedOnUser.ForwardTravelToNORTAFEN ? Language.GetTextById(241, "Wollen Sie die Reise zur Genehmigung weiterleiten?") : (Language.GetTextById(369, "Wollen Sie die Reise zur Bearbeitung an NORTAFEN Web schicken?") + "\n" + Language.GetTextById(370, "Die Reise  muss dann im NORTAFEN Web zur Genehmigung weitergeleitet werden.")), displayPage);
            }
        }

        /// <summary>
        /// The toolbar handler deletes the whole travel through the base Delete for the display
        /// page.
        /// </summary>
        void Delete(object sender, EventArgs e) => Delete(displayPage);

        /// <summary>
        /// Prepares submission. When at least one retrenchment is "required" but none exists, it
        /// shows a message and stops. Otherwise it builds and loads every missing page so
        /// CheckShownLists can run on each one, then runs CheckInputs, or sends the user back to
        /// login when no one is logged on.
        /// </summary>
        protected override async Task CheckForProgress()
        {
            if (SessionHandling.Instance.TravelSettings.RetrenchmentStatus == "required" && retrenchmentData.Count < 1)
            {
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(displayPage,
                    new Message
                    {
                        Title = "Fehler",
                        TitleId = 25,
                        Text = "Bitte tragen Sie zumindest eine Kürzung ein!",
                        TextId = 267,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    });

                // Re-enables the page's buttons so the user can add a retrenchment and try again.
                foreach (var button in autoTranslationButtons)
                {
                    Device.BeginInvokeOnMainThread(() => button.IsEnabled = true);
                }
            }
            else
            {
                // The accounting page is loaded again when it was never built or its last load
                // failed.
                if (SessionHandling.Instance.TravelSettings.AccountingStatus != "hidden" && (accountingInputPage == null || !accountingInputPage.LoadingWorked))
                {
                    accountingInputPage = AccountingInputPage;
                    await accountingInputPage.Init(AccountingType, accountingData, HandleTravelDetailsLoadingError);
                }

                for (int i = 0; i < expenseBills.Count; i++)
                {
                    if (expenseBills[i] == null)
                    {
                        // Set before ExpenseBillInputPage is read, so the page it returns is made
                        // for bill i.
                        selectedExpenseBillIndex = i;
                        expenseBills[i] = ExpenseBillInputPage;
                    }

                    if (!expenseBills[i].LoadingWorked)
                    {
                        int index = i;
                        await expenseBills[index].Init(expenseBillsData[index], expenseBillsImages[index], HandleTravelDetailsLoadingError);
                    }
                }

                for (int i = 0; i < kmBookEntries.Count; i++)
                {
                    int index = i;
                    if (kmBookEntries[i] == null)
                    {
                        var newKmBook = new KmBookInputPage
                        {
                            ActionToContinue = WriteKmBookData,
                            Index = i,
                            Title = Language.GetTextById(49, "Kilometerbuch")
                        };
                        newKmBook.FailElementSuccessAction = () => ShowRequiredFieldsError(newKmBook);
                        kmBookEntries[i] = newKmBook;

                        if (SessionHandling.Instance.LoggedOnUser.HasRightToDeleteTravelAtNORTAFEN || !IsCheckedOut)
                        {
                            var deleteItem = new ToolbarItem
                            {
                                IconImageSource = "delete_white.png"
                            };
                            deleteItem.Clicked += (s, args) => { deleteItem.IsEnabled = false; Delete(newKmBook); };
                            newKmBook.ToolbarItems.Add(deleteItem);
                        }
                    }

                    if (!kmBookEntries[i].LoadingWorked)
                    {
                        await kmBookEntries[index].Init("reise", kmBookData[index], HandleTravelDetailsLoadingError);
                    }
                }

                for (int i = 0; i < travelSections.Count; i++)
                {
                    if (travelSections[i] == null)
                    {
                        // The TravelSectionInputPage property also stores a new page in a null
                        // slot. Afterwards the selection is left at the last rebuilt index.
                        selectedTravelSection = i;
                        travelSections[i] = TravelSectionInputPage;
                    }

                    if (!travelSections[i].LoadingWorked)
                    {
                        int index = i;
                        await travelSections[index].Init("", travelSectionsData[index], HandleTravelDetailsLoadingError);
                    }
                }

                for (int i = 0; i < retrenchments.Count; i++)
                {
                    int index = i;
                    if (retrenchments[i] == null)
                    {
                        // Each rebuilt retrenchment page gets the current trip bounds for its date
                        // picker. As in OpenRetrenchment, no Init is called.
                        var timespan = GetTravelTimespan();

                        var retrenchment = new RetrenchmentInputPage(this)
                        {
                            ActionToContinue = WriteRetrenchment,
                            Index = i,
                            MinimumDate = timespan.Item1,
                            MaximumDate = timespan.Item2,
                            Values = new List<DisplayfieldModel>(retrenchmentData[index]),
                            Title = Language.GetTextById(206, "Kürzung")

                        };

                        retrenchments[i] = retrenchment;

                        if (SessionHandling.Instance.LoggedOnUser.HasRightToDeleteTravelAtNORTAFEN || !IsCheckedOut)
                        {
                            var deleteItem = new ToolbarItem
                            {
                                IconImageSource = "delete_white.png"
                            };
                            deleteItem.Clicked += (s, args) => { deleteItem.IsEnabled = false; Delete(retrenchment); };
                            retrenchment.ToolbarItems.Add(deleteItem);
                        }
                    }
                }

                for (int i = 0; i < driveTimes.Count; i++)
                {
                    int index = i;
                    if (driveTimes[i] == null)
                    {
                        var chosenDrivetime = new DrivetimeInputPage
                        {
                            ActionToContinue = WriteDriveTimeData,
                            Index = i,
                            Title = Language.GetTextById(233, "Lenk- /Reisezeit")
                        };
                        chosenDrivetime.FailElementSuccessAction = () => ShowRequiredFieldsError(chosenDrivetime);

                        if (SessionHandling.Instance.LoggedOnUser.HasRightToDeleteTravelAtNORTAFEN || !IsCheckedOut)
                        {
                            var deleteItem = new ToolbarItem
                            {
                                IconImageSource = "delete_white.png"
                            };
                            deleteItem.Clicked += (s, args) => { deleteItem.IsEnabled = false; Delete(chosenDrivetime); };
                            chosenDrivetime.ToolbarItems.Add(deleteItem);
                        }

                        driveTimes[i] = chosenDrivetime;
                    }

                    if (!driveTimes[i].LoadingWorked)
                    {
                        await driveTimes[index].Init("", driveTimeData[index], HandleTravelDetailsLoadingError, true);
                    }
                }

                // A lost session sends the user to the login page instead of validating.
                if (SessionHandling.Instance.LoggedOnUser != null)
                {
                    await CheckInputs();
                }
                else
                {
                    Xamarin.Forms.Application.Current.MainPage = SessionHandling.Instance.NavigationPageForLogin;

                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(
                        SessionHandling.Instance.NavigationPageForLogin,
                        new Message
                        {
                            Title = "Verbindungsfehler",
                            TitleId = 31,
                            Text = "Die Session ist ungültig oder abgelaufen. Ihre letzte Aktion konnte ev. nicht ausgeführt werden. Bitte melden Sie sich erneut an.",
                            TextId = 43,
                            ConfirmText = "OK",
                            ConfirmTextId = 24
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Checks in a fixed order: accounting, section pages, bill pages, km book pages, km book
        /// values, drive time pages, drive time bounds and retrenchment dates. The first failure
        /// opens its entry and ends the check. Only when every check passes is the travel
        /// forwarded.
        /// </summary>
        protected override async Task CheckInputs()
        {
            if (accountingInputPage != null)
            {
                bool isAccountingOk = accountingInputPage.CheckShownLists();

                if (!isAccountingOk)
                {
                    await EditAccountingInformation();
                    return;
                }
            }

            // The travel bounds read below depend on valid sections, so sections are checked
            // first.
            int firstError = SearchForError(travelSections);
            if (firstError > -1)
            {
                OpenTravelSection(firstError);
                return;
            }

            // Computed once and used for the km book, drive time and retrenchment checks.
            var (travelBegin, travelEnd) = GetTravelTimespan();

            firstError = SearchForError(expenseBills);
            if (firstError > -1)
            {
                await OpenExpenseBill(firstError);
                return;
            }

            firstError = SearchForError(kmBookEntries);
            if (firstError > -1)
            {
                await OpenKmBook(firstError);
                return;
            }


            // Each entry needs readings that do not go down, an arrival not before its departure,
            // and both times inside the trip.
            for (int i = 0; i < kmBookData.Count; i++)
            {
                // Both times use the date in "abfahrtd". Example: departure 22:00 and arrival
                // 01:00 give an end before the begin and error 193.
                DateTime kmEndDateTime = ExtractDateTime(kmBookData[i], "abfahrtd", "ankunftz");
                DateTime kmBeginDateTime = ExtractDateTime(kmBookData[i], "abfahrtd", "abfahrtz");
                // A reading that does not parse counts as 0, so "12000" and an empty "kmneu"
                // compare as 12000 > 0 and fail.
                int.TryParse(GetValue(kmBookData[i], "kmalt"), out var kmAlt);
                int.TryParse(GetValue(kmBookData[i], "kmneu"), out var kmNeu);
                if (kmAlt > kmNeu)
                {
                    await OpenKmBook(i);
                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(kmBookEntries[i],
                        new Message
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
                    await OpenKmBook(i);
                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(kmBookEntries[i],
                        new Message
                        {
                            Title = "Fehler",
                            TitleId = 25,
                            Text = "Ende Datum und Zeit muss größer als Beginn Datum und Zeit sein.",
                            TextId = 193,
                            ConfirmText = "OK",
                            ConfirmTextId = 24
                        }); ;
                    return;
                }

                if (kmEndDateTime < travelBegin || kmEndDateTime > travelEnd || kmBeginDateTime < travelBegin || kmBeginDateTime > travelEnd)
                {
                    await OpenKmBook(i);
                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(kmBookEntries[i],
                        new Message
                        {
                            Title = "Fehler",
                            TitleId = 25,
                            Text = "Der Kilometerbucheintrag liegt nicht innerhalb der Reise!",
                            TextId = 256,
                            ConfirmText = "OK",
                            ConfirmTextId = 24
                        });
                    return;
                }
            }

            firstError = SearchForError(driveTimes);
            if (firstError > -1)
            {
                await OpenDrivetime(firstError);
                return;
            }

            for (int i = 0; i < driveTimeData.Count; i++)
            {
                // The begin and the end of each drive time must lie within the trip.
                if (ExtractBeginDateTime(driveTimeData[i]) < travelBegin || ExtractDateTime(driveTimeData[i], "datbis", "zeitbis") > travelEnd)
                {
                    await OpenDrivetime(i);
                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(driveTimes[i],
                        new Message
                        {
                            Title = "Fehler",
                            TitleId = 25,
                            Text = "Die Lenk/Reisezeit liegt nicht innerhalb der Reise!",
                            TextId = 214,
                            ConfirmText = "OK",
                            ConfirmTextId = 24
                        });
                    return;
                }
            }

            for(int i = 0; i < retrenchmentData.Count; i++)
            {
                // The retrenchment date is at midnight. The begin check adds a day, so the trip's
                // first day passes even when the trip starts later that day. Example: trip begin
                // day 5 14:00, a retrenchment on day 5 passes (day 6 00:00 > 14:00) and one on day
                // 4 fails.
                var retrechmentDate = ExtractDateTime(retrenchmentData[i], "datum");
                if(retrechmentDate > travelEnd || retrechmentDate.AddDays(1) <= travelBegin)
                {
                    // The callback captures the loop variable i. Because the method returns right
                    // away, i still holds this index when the callback runs.
                    OpenRetrenchment(i, () => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(retrenchments[i],
                            new Message
                            {
                                Title = "Fehler",
                                TitleId = 25,
                                Text = "Die Kürzung liegt nicht innerhalb der Reise!",
                                TextId = 243,
                                ConfirmText = "OK",
                                ConfirmTextId = 24
                            }));
                    return;
                }
            }

            await SendToProgress();
        }

        /// <summary>
        /// Runs CheckShownLists on every page and returns the Index of the first failing page in
        /// list order, or -1. The pages must not be null, which CheckForProgress makes sure of.
        /// </summary>
        int SearchForError<T>(List<T> pages) where T : InputPage
        {
            int found = -1;
            foreach (T page in pages)
            {
                if (!page.CheckShownLists())
                {
                    if (found == -1)
                    {
                        found = page.Index;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Posts the forward request. An OK response clears IsCheckedOut. Status "ok" deletes the
        /// local copy under the returned receipt number or the RefundId. Status "error" shows the
        /// server's message and, when the error cannot be fixed, deletes the travel and leaves the
        /// page.
        /// </summary>
        protected override async Task SendToProgress()
        {
            try
            {
                var requestBody = new TravelForwardRequestModel
                {
                    Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                    User = SessionHandling.Instance.LoggedOnUser.UserEMail,
                    Id = RefundId,
                    Forward = SessionHandling.Instance.LoggedOnUser.ForwardTravelToNORTAFEN
                };

                var (responseModel, responseStatus) = await MiddlewareRequest.PostToMiddleware<TravelForwardResponseModel>("travel/forward", requestBody, true);

                if (responseStatus == System.Net.HttpStatusCode.OK)
                {
                    IsCheckedOut = false;

                    if ("ok" == responseModel.Status)
                    {
                        // An empty receipt number falls back to the local RefundId.
                        string receiptNr = string.IsNullOrEmpty(responseModel.ReceiptNr) ? RefundId : responseModel.ReceiptNr;
                        await DeleteAfterSending(receiptNr);
                    }
                    else if ("error" == responseModel.Status)
                    {
                        foreach (var button in autoTranslationButtons)
                        {
                            Device.BeginInvokeOnMainThread(() => button.IsEnabled = true);
                        }

                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(displayPage,
                            new Message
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
                            // The base Delete is called with a null string, and the summary page
                            // is popped on the main thread.
                            await base.Delete((string)null);
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                if (Xamarin.Forms.Application.Current.MainPage is MasterDetailPage master && master.Detail is NavigationPage navigationPage)
                                {
                                    await navigationPage.PopAsync();
                                }
                            });
                        }
                    }
                    else
                    {
                        foreach (var button in autoTranslationButtons)
                        {
                            Device.BeginInvokeOnMainThread(() => button.IsEnabled = true);
                        }

                        // Any other status throws, and the catch below shows the generic message.
                        throw new Exception();
                    }
                }
                else
                {
                    throw new Exception($"Failed middleware post request {"travel/forward"} [{responseStatus}]");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                foreach (var button in autoTranslationButtons)
                {
                    Device.BeginInvokeOnMainThread(() => button.IsEnabled = true);
                }

                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(displayPage,
                    new Message
                    {
                        Title = "Fehler",
                        TitleId = 25,
                        Text = "NORTAFEN konnte die Reise nicht verarbeiten.",
                        TextId = 211,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    }
                );
            }
        }

        /// <summary>
        /// On first use, builds a tabbed page with the section tab and, unless accounting is
        /// "hidden", an accounting tab. Both are loaded on a separate thread while the caller
        /// waits. Later calls keep the tabs and reset the accounting values. Every call selects the
        /// first tab.
        /// </summary>
        public override Page InitialInputPage
        {
            get
            {
                if (tabbedPage == null)
                {
                    tabbedPage = new TabbedPage
                    {
                        Title = Language.GetTextById(54, "Reise"),
                        BarBackgroundColor = App.BarBackground,
                        UnselectedTabColor = App.FadedText,
                        SelectedTabColor = App.BarText
                    };

                    TravelSectionInputPage.Title = Language.GetTextById(181, "Reiseabschnitt");
                    // On the first section, continue runs ContinueInitialTravelInput, which
                    // replaces this action after the first save.
                    TravelSectionInputPage.ActionToContinue = ContinueInitialTravelInput;

                    // The caller blocks on WaitOne until the loading thread signals.
                    var getInformationAutoResetEvent = new System.Threading.AutoResetEvent(false);
                    // The async lambda runs as a void method, so the thread returns at its first
                    // real await. Set sits in the finally of the async body, so it fires only
                    // after both Init calls finish or throw.
                    new System.Threading.Thread(async () =>
                    {
                        try
                        {
                            await TravelSectionInputPage.Init("", null, HandlePageLoadingError);

                            if (SessionHandling.Instance.TravelSettings.AccountingStatus != "hidden")
                            {
                                AccountingInputPage.Title = Language.GetTextById(123, "Kontierung");
                                AccountingInputPage.ActionToContinue = ContinueInitialTravelInput;

                                await AccountingInputPage.Init(AccountingType, null, HandlePageLoadingError);
                            }
                        }
                        catch
                        {

                        }
                        finally
                        {
                            getInformationAutoResetEvent.Set();
                        }
                    }).Start();

                    getInformationAutoResetEvent.WaitOne();

                    // Tab icons are set on iOS only.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        TravelSectionInputPage.IconImageSource = "spesegrey.png";

                        if (SessionHandling.Instance.TravelSettings.AccountingStatus != "hidden")
                        {
                            AccountingInputPage.IconImageSource = "kontierung.png";
                        }
                    }

                    tabbedPage.Children.Add(TravelSectionInputPage);

                    if (SessionHandling.Instance.TravelSettings.AccountingStatus != "hidden")
                    {
                        tabbedPage.Children.Add(AccountingInputPage);
                    }


                }
                else
                {
                    AccountingInputPage?.ResetValues();
                }

                tabbedPage.CurrentPage = tabbedPage.Children[0];

                return tabbedPage;
            }
        }

        /// <summary>
        /// Resolves the current section page. -1 gives the cached initial page. An index past the
        /// page list builds a new page on every read without storing it. A null slot gets a new
        /// page that is stored there, and a built page is returned as it is. Example: with two
        /// sections, index 2 gives a new page each time.
        /// </summary>
        TravelSectionInputPage TravelSectionInputPage
        {
            get
            {
                if (selectedTravelSection == -1)
                {
                    if (initialTravelSectionInputPage == null)
                    {
                        initialTravelSectionInputPage = CreateTravelSectionPage(selectedTravelSection);
                    }
                    return initialTravelSectionInputPage;
                }
                else if (!(selectedTravelSection < travelSections.Count))
                {
                    return CreateTravelSectionPage(selectedTravelSection);
                }
                else if (travelSections[selectedTravelSection] != null)
                {
                    return travelSections[selectedTravelSection];
                }
                else
                {
                    travelSections[selectedTravelSection] = CreateTravelSectionPage(selectedTravelSection);
                    return travelSections[selectedTravelSection];
                }
            }
        }

        /// <summary>
        /// Asks before deleting the selected section. On OK it removes the section along with its
        /// expense bills and the retrenchments that no longer fit, resets the selection, refreshes
        /// and saves. On cancel it enables the toolbar item again.
        /// </summary>
        void DeleteTravelSection(object sender, EventArgs e)
        {
            if (Xamarin.Forms.Application.Current.MainPage is MasterDetailPage master && master.Detail is NavigationPage navigationPage)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var shouldDelete = await navigationPage.CurrentPage.DisplayAlert(
                        Language.GetTextById(138, "Löschen"),
                        Language.GetTextById(197, "Wollen Sie den Reiseabschnitt wirklich löschen? Alle zugehörigen Einträge (Spesen, etc.) werden auch gelöscht!"),
                        Language.GetTextById(24, "OK"),
                        Language.GetTextById(48, "Abbrechen"));

                    if (shouldDelete)
                    {
                        var sectionToDelete = travelSections[selectedTravelSection];
                        RemoveCorrespondingItems(sectionToDelete);
                        selectedTravelSection = -1;
                        RefreshDisplay();
                        SaveData(sectionToDelete);
                    }
                    else
                    {
                        // The delete item disabled itself when clicked. A cancel turns it back on.
                        var item = sender as ToolbarItem;
                        if (item != null && !item.IsEnabled)
                        {
                            item.IsEnabled = true;
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Removes the entry from both lists at the page's Index, then RecomputeIndices runs over
        /// the remaining pages, because later entries moved down by one.
        /// </summary>
        private void Delete(DrivetimeInputPage drivetime)
        {
            driveTimeData.RemoveAt(drivetime.Index);
            driveTimes.RemoveAt(drivetime.Index);
            RecomputeIndices(driveTimes);

            RefreshDisplayListElements();
            if (displayPage != null)
            {
                displayPage.ListItems = displayListElements;
            }
            SaveData(drivetime);
        }

        /// <summary>
        /// Same removal for retrenchments. The summary rows are rebuilt, and the summary page gets
        /// them if it exists.
        /// </summary>
        private void Delete(RetrenchmentInputPage retrenchment)
        {
            retrenchmentData.RemoveAt(retrenchment.Index);
            retrenchments.RemoveAt(retrenchment.Index);
            RecomputeIndices(retrenchments);

            RefreshDisplayListElements();
            if (displayPage != null)
            {
                displayPage.ListItems = displayListElements;
            }
            SaveData(retrenchment);
        }

        /// <summary>
        /// Same removal for km book entries, followed by a save through the deleted page.
        /// </summary>
        private void Delete(KmBookInputPage kmBook)
        {
            kmBookData.RemoveAt(kmBook.Index);
            kmBookEntries.RemoveAt(kmBook.Index);
            RecomputeIndices(kmBookEntries);

            RefreshDisplayListElements();
            if (displayPage != null)
            {
                displayPage.ListItems = displayListElements;
            }
            SaveData(kmBook);
        }


        /// <summary>
        /// Finds the bills tied to a section by begin date, begin time and country, stored in the
        /// bills' internal fields. Inserting at the front gives descending indexes, so callers can
        /// RemoveAt in order: matches at 1 and 3 give [3, 1]. The == comparison of strings treats
        /// two nulls as equal.
        /// </summary>
        List<int> FindCorrespondingExpenseBillIndices(string date, string time, string country)
        {
            var indices = new List<int>();
            var index = 0;
            foreach (var expenseBillData in expenseBillsData)
            {
                var expenseBillDate = expenseBillData.FirstOrDefault(x => "fromDateInternalField" == x.Name)?.Value;
                var expenseBillTime = expenseBillData.FirstOrDefault(x => "fromTimeInternalField" == x.Name)?.Value;
                var expenseBillCountry = expenseBillData.FirstOrDefault(x => "countryCodeInternalField" == x.Name)?.Value;

                if (date == expenseBillDate && time == expenseBillTime && country == expenseBillCountry)
                {
                    indices.Insert(0, index);
                }

                index++;
            }
            return indices;
        }

        /// <summary>
        /// Removes each match from the bill data, the images and the pages, which must be the same
        /// length.
        /// </summary>
        void DeleteCorrespondingExpenseBillIndices(string date, string time, string country)
        {
            var indices = FindCorrespondingExpenseBillIndices(date, time, country);

            foreach (var index in indices)
            {
                expenseBillsData.RemoveAt(index);
                expenseBillsImages.RemoveAt(index);
                expenseBills.RemoveAt(index);
            }
        }

        /// <summary>
        /// Deletes the selected section: it removes the section's bills and renumbers the bill
        /// pages, removes the section from both lists, then checks every retrenchment from the
        /// section's begin day on against the trip that is left.
        /// </summary>
        void RemoveCorrespondingItems(TravelSectionInputPage sectionToDelete)
        {
            // The values are read before the section is removed, since the removal shifts the
            // lists.
            var values = travelSectionsData[sectionToDelete.Index];

            var date = values.FirstOrDefault(x => "datvon" == x.Name)?.Value;
            var dateEnd = values.FirstOrDefault(x => "datbis" == x.Name)?.Value;
            var time = values.FirstOrDefault(x => "zeitvon" == x.Name)?.Value;
            var country = values.FirstOrDefault(x => "land" == x.Name)?.Value;
            DeleteCorrespondingExpenseBillIndices(date, time, country);
            RecomputeIndices(expenseBills);

            travelSectionsData.RemoveAt(selectedTravelSection);
            travelSections.RemoveAt(selectedTravelSection);
            if(DateTime.TryParseExact(date, "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var beginDate))
            {
                // DateTime.MaxValue as the end checks every retrenchment on or after the deleted
                // section's begin day. GetTravelTimespan already sees the shorter trip.
                RemoveUncorrectRetrenchments(beginDate, DateTime.MaxValue);
            }
            SaveData(displayPage);
        }

        /// <summary>
        /// Builds a section page with the given Index. It gets a delete item, when allowed, wired
        /// to DeleteTravelSection. A new section with index &gt;= 0 starts where the previous
        /// section ends. The continue action is set only for index &gt;= 0, because
        /// InitialInputPage sets it for -1.
        /// </summary>
        private TravelSectionInputPage CreateTravelSectionPage(int selectedTravelSection)
        {
            var travelSectionInputPage = new TravelSectionInputPage
            {
                Title = Language.GetTextById(181, "Reiseabschnitt"),
                Index = selectedTravelSection
            };

            if (SessionHandling.Instance.LoggedOnUser.HasRightToDeleteTravelAtNORTAFEN || !IsCheckedOut)
            {
                travelSectionInputPage.DeleteItem = new ToolbarItem
                {
                    IconImageSource = "delete_white.png"
                };

                travelSectionInputPage.DeleteItem.Clicked += (sender, e) => { travelSectionInputPage.DeleteItem.IsEnabled = false; DeleteTravelSection(sender, e); };
            }

            travelSectionInputPage.FailElementSuccessAction = () => ShowRequiredFieldsError(travelSectionInputPage);
            if (selectedTravelSection >= 0)
            {
                // Prefilled only when this index has no data yet, so a section being edited keeps
                // its own begin.
                if (!(selectedTravelSection < travelSectionsData.Count) || (travelSectionsData[selectedTravelSection] == null))
                {
                    if (travelSectionsData[selectedTravelSection - 1] != null)
                    {
                        travelSectionInputPage.DateStringFrom = GetDisplayedValue(travelSectionsData[selectedTravelSection - 1], "datbis");
                        travelSectionInputPage.TimeStringFrom = GetDisplayedValue(travelSectionsData[selectedTravelSection - 1], "zeitbis");
                    }
                }

                travelSectionInputPage.ActionToContinue = (page) => TravelSectionContinueAction(page, travelSectionInputPage);
            }

            return travelSectionInputPage;
        }

        /// <summary>
        /// Saves an edited section. A country change asks for confirmation and deletes the
        /// section's bills. A date change asks only when retrenchments fall in the shifted range.
        /// After that it writes the data, drops retrenchments that no longer fit, refreshes and
        /// saves. A cancel leaves the page open for editing.
        /// </summary>
        async void TravelSectionContinueAction(Page page, TravelSectionInputPage travelSectionInputPage)
        {
            try
            {
                // An empty old value means there is nothing to compare against yet, so it counts
                // as no change.
                bool hasCountryChanged = travelSectionInputPage.OldCountry != "" && travelSectionInputPage.OldCountry != travelSectionInputPage.Country;
                bool haveDatesChanged = travelSectionInputPage.OldFromDate != "" && (travelSectionInputPage.OldFromDate != travelSectionInputPage.FromDate || travelSectionInputPage.OldToDate != travelSectionInputPage.ToDate);
                // A country change starts as not OK until the user confirms.
                bool isOK = !hasCountryChanged;
                DateTime oldFromDate = DateTime.MaxValue;
                DateTime oldToDate = DateTime.MinValue;
                DateTime newFromDate;
                DateTime newToDate = DateTime.MinValue;
                DateTime checkRetrenchmentsBegin = DateTime.MaxValue;
                DateTime checkRetrenchmentsEnd = DateTime.MinValue;

                // An end date that does not parse counts as an open end, DateTime.MaxValue.
                if(!DateTime.TryParseExact(travelSectionInputPage.ToDate, "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out newToDate))
                {
                    newToDate = DateTime.MaxValue;
                }
                // A begin that does not parse stays DateTime.MinValue, the default of the out
                // value.
                DateTime.TryParseExact(travelSectionInputPage.FromDate, "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out newFromDate);

                if (haveDatesChanged)
                {
                    if (!DateTime.TryParseExact(travelSectionInputPage.OldToDate, "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out oldToDate))
                    {
                        oldToDate = DateTime.MaxValue;
                    }
                    DateTime.TryParseExact(travelSectionInputPage.OldFromDate, "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out oldFromDate);
                }
                

                if (Xamarin.Forms.Application.Current.MainPage is MasterDetailPage master && master.Detail is NavigationPage navigationPage)
                {
                    if (hasCountryChanged)
                    {
                        // The affected range runs from the earlier begin to the later end. Without
                        // date changes the old values remain MaxValue and MinValue, so the new
                        // begin and end are used.
                        var from = oldFromDate < newFromDate? oldFromDate: newFromDate;
                        var to = oldToDate > newToDate? oldToDate: newToDate;
                        int textId = 240;
                        string text = "Wollen Sie das Land wirklich ändern? Alle zu diesem Reiseabschnitt gehörigen Spesenbelege werden gelöscht!";
                        if (AreRetrenchmentsInTimespan(from, to))
                        {
                            checkRetrenchmentsBegin = from;
                            checkRetrenchmentsEnd = to;
                            textId = 268;
                            text = "Wollen Sie das Land wirklich ändern? Alle zu diesem Reiseabschnitt gehörigen Spesenbelege werden gelöscht! Falls es Kürzungen gibt, die sich auf diesen Reiseabschnitt beziehen, werden diese auch gelöscht!";

                        }
                        isOK = await navigationPage.CurrentPage.DisplayAlert(
                            Language.GetTextById(239, "Länderwechsel"),
                            Language.GetTextById(textId, text),
                            Language.GetTextById(24, "OK"),
                            Language.GetTextById(48, "Abbrechen"));
                    }
                    else if (haveDatesChanged)
                    {
                        // The range between the old and the new begin is checked, with both ends
                        // included. Example: a begin moved from day 3 to day 5 checks days 3 to 5,
                        // so a retrenchment on day 4 needs confirmation.
                        DateTime from = newFromDate;
                        DateTime to = oldFromDate;
                        if(oldFromDate < newFromDate)
                        {
                            from = oldFromDate;
                            to = newFromDate;
                        }
                        checkRetrenchmentsBegin = from;
                        // An unchanged begin gives from == to and skips the check.
                        isOK =  from == to || !AreRetrenchmentsInTimespan(from, to);

                        if(oldToDate < newToDate)
                        {
                            from = oldToDate;
                            to = newToDate;
                        }
                        else
                        {
                            from = newToDate;
                            to = oldToDate;
                        }
                        // The recheck range becomes the earlier begin up to the later end.
                        checkRetrenchmentsEnd = to;
                        if (isOK)
                        {
                            isOK = from == to || !AreRetrenchmentsInTimespan(from, to);
                        }
                        if(!isOK)
                        {
                            
                            isOK = await navigationPage.CurrentPage.DisplayAlert(
                            Language.GetTextById(270, "Datumsänderung"),
                            Language.GetTextById(269, "Falls es Kürzungen gibt, die durch diese Änderungen ungültig sind, werden diese gelöscht!"),
                            Language.GetTextById(24, "OK"),
                            Language.GetTextById(48, "Abbrechen"));
                        }
                        else
                        {
                            // With no retrenchment affected, begin after end makes
                            // RemoveUncorrectRetrenchments do nothing.
                            checkRetrenchmentsBegin = DateTime.MaxValue;
                            checkRetrenchmentsEnd = DateTime.MinValue;
                        }

                    }
                }

                if (isOK)
                {
                    // After a country change the bills stored under the old begin and country are
                    // deleted. Otherwise bills follow a new begin date or time, so they stay tied
                    // to this section.
                    if (travelSectionInputPage.OldCountry != "" && travelSectionInputPage.OldCountry != travelSectionInputPage.Country)
                    {
                        DeleteCorrespondingExpenseBillIndices(travelSectionInputPage.OldFromDate, travelSectionInputPage.OldFromTime, travelSectionInputPage.OldCountry);
                    }
                    else
                    {
                        bool shouldUpdateDate = travelSectionInputPage.OldFromDate != "" && travelSectionInputPage.OldFromDate != travelSectionInputPage.FromDate;
                        bool shouldUpdateTime = travelSectionInputPage.OldFromTime != "" && travelSectionInputPage.OldFromTime != travelSectionInputPage.FromTime;
                        if (shouldUpdateDate || shouldUpdateTime)
                        {
                            UpdateDateTimeOfExpenses(travelSectionInputPage.OldFromDate, travelSectionInputPage.FromDate, travelSectionInputPage.OldFromTime, travelSectionInputPage.FromTime, travelSectionInputPage.Country, shouldUpdateDate, shouldUpdateTime);
                        }
                    }
                    // The current values become the baseline for the next edit's change detection.
                    travelSectionInputPage.OldCountry = travelSectionInputPage.Country;
                    travelSectionInputPage.OldFromDate = travelSectionInputPage.FromDate;
                    travelSectionInputPage.OldToDate = travelSectionInputPage.ToDate;
                    travelSectionInputPage.OldFromTime = travelSectionInputPage.FromTime;

                    // Can throw SaveDataException, which the outer catch shows on the page.
                    WriteIntoTravelSectionData(travelSectionInputPage);

                    //removing rectrenchments that are not valid anymore due to date change
                    RemoveUncorrectRetrenchments(checkRetrenchmentsBegin, checkRetrenchmentsEnd);

                    RefreshDisplay();
                    SaveData(travelSectionInputPage);
                }
                else
                {
                    if (page is InputPage input)
                    {
                        input.ShouldRefresh = true;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            input.ContinueIsEnabled = true;
                            input.InputPanelIsEnabled = true;
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                if (page is InputPage input)
                {
                    input.ShouldRefresh = true;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        input.ContinueIsEnabled = true;
                        input.InputPanelIsEnabled = true;
                    });
                }

                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(page,
                    new Message
                    {
                        Title = "Fehler",
                        TitleId = 25,
                        Text = ex.Message,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    });
            }
        }

        /// <summary>
        /// Checks retrenchments dated within the range and removes those outside the trip's days,
        /// or those whose "landfs", "landmi" or "landab" names a country not visited that day.
        /// Example: for a retrenchment on day 3 with "landmi" B where day 3 only visits A, the
        /// entry is removed. Entries whose date does not parse are kept.
        /// </summary>
        private void RemoveUncorrectRetrenchments(DateTime checkRetrenchmentsBegin, DateTime checkRetrenchmentsEnd)
        {
            // A begin after the end is how callers ask for no check.
            if(checkRetrenchmentsBegin <= checkRetrenchmentsEnd)
            {
                // Walks backwards so RemoveAt does not shift entries not yet visited.
                for (int i = retrenchmentData.Count - 1; i >= 0; i--)
                {
                    // Retrenchments do not change the sections, so every pass gives the same trip
                    // range.
                    var dateRange = GetTravelTimespan();
                    var travelStartDate = dateRange.Item1.Date;
                    var travelEndDate = dateRange.Item2.Date;

                    var retrenchmentDateString = FindModel(retrenchmentData[i], "datum")?.Value;
                    if (DateTime.TryParseExact(retrenchmentDateString, "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var retrenchmentDate))
                    {
                        if(retrenchmentDate >= checkRetrenchmentsBegin && retrenchmentDate <= checkRetrenchmentsEnd)
                        {
                            if(travelStartDate > retrenchmentDate || travelEndDate < retrenchmentDate)
                            {
                                retrenchmentData.RemoveAt(i);
                                retrenchments.RemoveAt(i);
                            }
                            else
                            {
                                var countries = GetVisitedCountriesForDay(retrenchmentDate);
                                var breakfastCountry = FindModel(retrenchmentData[i], "landfs")?.Value;
                                if (!string.IsNullOrEmpty(breakfastCountry) && !countries.Exists(x=>x.Value == breakfastCountry))
                                {
                                    retrenchmentData.RemoveAt(i);
                                    retrenchments.RemoveAt(i);
                                }
                                else
                                {
                                    var lunchCountry = FindModel(retrenchmentData[i], "landmi")?.Value;
                                    if (!string.IsNullOrEmpty(lunchCountry) && !countries.Exists(x => x.Value == lunchCountry))
                                    {
                                        retrenchmentData.RemoveAt(i);
                                        retrenchments.RemoveAt(i);
                                    }
                                    else
                                    {
                                        var dinnerCountry = FindModel(retrenchmentData[i], "landab")?.Value;
                                        if (!string.IsNullOrEmpty(dinnerCountry) && !countries.Exists(x => x.Value == dinnerCountry))
                                        {
                                            retrenchmentData.RemoveAt(i);
                                            retrenchments.RemoveAt(i);
                                        } 
                                    }
                                }
                            }
                        }
                        
                    }
                }
                // Renumbers the remaining pages after any removal.
                RecomputeIndices(retrenchments);
            }
        }

        /// <summary>
        /// Moves the bills tied to a section's old begin to its new date and time. Bill pages
        /// already built get the new data and refresh their section info.
        /// </summary>
        void UpdateDateTimeOfExpenses(string oldDate, string newDate, string oldTime, string newTime, string country, bool shouldUpdateDate, bool shouldUpdateTime)
        {
            var indices = FindCorrespondingExpenseBillIndices(oldDate, oldTime, country);

            foreach (var index in indices)
            {
                if (shouldUpdateDate)
                {
                    FindModel(expenseBillsData[index], "fromDateInternalField").Value = newDate;
                }
                if (shouldUpdateTime)
                {
                    FindModel(expenseBillsData[index], "fromTimeInternalField").Value = newTime;
                }

                if (expenseBills[index] is ExpenseBillInputForTravelPage expenseBillInputPage)
                {
                    expenseBillInputPage.DataArray = expenseBillsData[index];
                    expenseBillInputPage.FromDate = newDate;
                    expenseBillInputPage.FromTime = newTime;
                    expenseBillInputPage.RefreshTravelSectionInfo();
                }
            }
        }

        /// <summary>
        /// Rebuilds the rows and texts from a stored item and hands them to the summary page if it
        /// exists.
        /// </summary>
        private void RefreshDisplay(TravelItem modelData)
        {
            RefreshDisplayListElements(modelData);
            RefreshDisplayPageTextsFromTravelSections(modelData);
            if (displayPage != null)
            {
                displayPage.ListItems = displayListElements;
                displayPage.AdditionalInfos = additonalInfos;
                displayPage.HeadingTexts = headingTexts;
            }
        }

        /// <summary>
        /// Rebuilds the rows and texts from the in-memory lists. Every write and delete calls it
        /// before saving.
        /// </summary>
        private void RefreshDisplay()
        {
            RefreshDisplayListElements();
            RefreshDisplayPageTextsFromTravelSections();
            if (displayPage != null)
            {
                displayPage.ListItems = displayListElements;
                displayPage.AdditionalInfos = additonalInfos;
                displayPage.HeadingTexts = headingTexts;
            }
        }

        /// <summary>
        /// Builds a TravelItem from the current lists and posts it when the travel is not checked
        /// out or has changed, then leaves the input page. Since this is async void, callers go on
        /// as soon as the first await yields.
        /// </summary>
        public override async void SaveData(Page page)
        {
            if (page is InputPage inputPage)
            {
                inputPage.IsWorking = true;
            }
            isSaveInProgress = true;

            // New lists hold the same entry lists, so the item keeps a snapshot of the list order
            // while the entries themselves are shared.
            var travelSections = new List<List<DisplayfieldModel>>();
            var expenseBills = new List<List<DisplayfieldModel>>();
            foreach (var travelSection in travelSectionsData)
            {
                travelSections.Add(travelSection);
            }
            var driveTimes = new List<List<DisplayfieldModel>>();
            foreach (var driveTime in driveTimeData)
            {
                driveTimes.Add(driveTime);
            }
            foreach (var expenseBill in expenseBillsData)
            {
                expenseBills.Add(expenseBill);
            }
            var retrenchments = new List<List<DisplayfieldModel>>();
            foreach (var retrenchment in retrenchmentData)
            {
                retrenchments.Add(retrenchment);
            }
            var lKmBookEntries = new List<List<DisplayfieldModel>>();
            foreach (var kmBook in kmBookData)
            {
                lKmBookEntries.Add(kmBook);
            }

            if (accountingInputPage != null)
            {
                // Accounting values are taken from the page when it exists, and otherwise default
                // to an empty list so the item never carries null.
                accountingData = accountingInputPage.Values;
            }

            if (accountingData == null)
            {
                accountingData = new List<DisplayfieldModel>();
            }

            var itemToSave = new TravelItem()
            {
                ExpenseBills = expenseBills,
                Accounting = accountingData,
                TravelSections = travelSections,
                KmBookEntries = lKmBookEntries,
                Retrenchments = retrenchments,
                DriveTimes = driveTimes,
                IsCheckedOut = IsCheckedOut,
                LastChanged = DateTime.Now,
                StatusDescription = SubtitleLineTwo,
                HasChangedFromNORTAFEN = true
            };

            var shouldShowAlert = false;
            // Only the save that first finds a checked-out travel changed sets the alert. Later
            // saves see HasDataChanged already true.
            if (IsCheckedOut && !HasDataChanged)
            {
                HasDataChanged = HaveImagesChanged || itemToSave.HasDataChanged(originalItem);
                shouldShowAlert = HasDataChanged;
            }

            // A checked-out travel with no changes is not posted, but the page is still left
            // below.
            if (!IsCheckedOut || HasDataChanged)
            {
                if(displayPage != null)
                {
                    // Once changes are posted, leaving the summary page no longer unlocks the
                    // travel.
                    displayPage.PoppedAction = null;
                }

                try
                {
                    var requestBody = new TravelRequestModel
                    {
                        Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                        User = SessionHandling.Instance.LoggedOnUser.UserEMail,
                        Item = itemToSave,
                        Id = RefundId,
                        ReturnAsJson = true
                    };

                    var (responseModel, responseStatus) = await MiddlewareRequest.PostToMiddleware<TravelResponseModel>("travel/Travel", requestBody, true);
                    if (responseStatus == System.Net.HttpStatusCode.OK)
                    {
                        // The first save of a new travel gets its id here, and later saves send it
                        // back.
                        RefundId = responseModel.Id;
                        await SavePicture();
                    }
                    else
                    {
                        throw new Exception($"Failed middleware request {"travel/Travel"} [{responseStatus}]");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);

                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(page,
                                    new Message
                                    {
                                        Title = "Fehler",
                                        TitleId = 25,
                                        Text = "Die Reise konnte nicht gespeichert werden",
                                        TextId = 183,
                                        ConfirmText = "OK",
                                        ConfirmTextId = 24
                                    }
                    );
                }
            }

            // The page is left even when the post failed. The message was already queued for it
            // above.
            if (page.Parent is NavigationPage navigationPage)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await navigationPage.PopAsync();
                    if (shouldShowAlert)
                    {
                        DependencyService.Get<IToast>().LongAlert(Language.GetTextById(419, "Die Reise wurde am mobilen Endgerät gespeichert. Sie muss noch an NORTAFEN übertragen werden!"));
                    }
                });
            }
            else
            {
                // On the initial tabbed page, the first save swaps the tabs for the summary page.
                if (page.Parent is TabbedPage tabbedPage && tabbedPage.Parent is NavigationPage navigationPageOfTabbedPage)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await navigationPageOfTabbedPage.PushAsync(DisplayPage);
                        navigationPageOfTabbedPage.Navigation.RemovePage(tabbedPage);
                        DependencyService.Get<IToast>().ShortAlert(Language.GetTextById(182, "Die Reise wurde als Entwurf gespeichert. Er muss noch an NORTAFEN übertragen werden!"));
                    });
                }
            }

            if (page is InputPage inputPageAfterSaving)
            {
                inputPageAfterSaving.IsWorking = false;
            }
            isSaveInProgress = false;
        }

        /// <summary>
        /// Validates a section and stores it. The first section is added as is. A new section must
        /// begin after the last one and may not start before its end, and any gap is closed by
        /// moving the last section's end. An edited section must fit between its neighbours, whose
        /// adjacent ends are moved to touch it.
        /// </summary>
        private void WriteIntoTravelSectionData(TravelSectionInputPage travelSectionInputPage)
        {
            var travelSectionData = travelSectionInputPage.Values;
            travelSectionData.Add(new DisplayfieldModel { TimeStamp = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond });
            // Throws when the begin is missing or the end is not after the begin.
            var (beginSection, endSection) = ComputeAndCheckDateTimes(travelSectionData);

            // A "land" field that is present must not be empty. A section without that field is
            // accepted.
            if (FindModel(travelSectionData, "land") != null)
            {
                if (string.IsNullOrEmpty(GetDisplayedValue(travelSectionData, "land")))
                {
                    throw new SaveDataException(Language.GetTextById(209, "Das Land muss angegeben werden!"));
                }
            }

            if (travelSectionsData.Count == 0)
            {
                travelSectionInputPage.Index = 0;
                travelSectionsData.Add(travelSectionData);
                travelSections.Add(travelSectionInputPage);
                travelSectionInputPage.DataArray = travelSectionData;
            }
            else
            {
                if (!(travelSectionInputPage.Index >= 0 && travelSectionInputPage.Index < travelSectionsData.Count))
                {
                    // false keeps midnight for a missing end time. A missing end date gives
                    // DateTime.MaxValue, which skips the overlap test. Example: a last section
                    // ending day 3 12:00 and a new begin of day 3 10:00 fail with 194, while day 4
                    // 09:00 moves the last end to day 4 09:00.
                    var value = ExtractDateTimes(travelSectionsData[travelSectionsData.Count - 1], false);
                    if (value.Item1 >= beginSection)
                    {
                        throw new SaveDataException(Language.GetTextById(195, "Neue Reiseabschnitte müssen am Ende der bisherigen Reiseabschnitte angelegt werden!"));
                    }
                    if (value.Item2 < DateTime.MaxValue && value.Item2 > beginSection)
                    {
                        throw new SaveDataException(Language.GetTextById(194, "Der Reiseabschnitt überlappt sich mit einem bereits vorhandenen Abschnitt!"));
                    }
                    if (value.Item2 != beginSection)
                    {
                        UpdateSectionDateTime(travelSectionData, travelSectionsData.Count - 1);
                    }
                    // travelSections has the same count as travelSectionsData, so Index is the new
                    // last position.
                    travelSectionInputPage.Index = travelSections.Count;
                    travelSectionsData.Add(travelSectionData);
                    travelSections.Add(travelSectionInputPage);
                    travelSectionInputPage.DataArray = travelSectionsData[travelSectionInputPage.Index];
                }
                else
                {
                    // check whether start / end time fit
                    if (travelSectionInputPage.Index > 0)
                    {
                        var value = ExtractDateTimes(travelSectionsData[travelSectionInputPage.Index - 1]);
                        if (value.Item1 >= beginSection)
                        {
                            throw new SaveDataException(Language.GetTextById(198, "Beginn dieses Abschnitts darf nicht vor dem Beginn des vorhergehenden Abschnitts liegen!"));
                        }
                        // The previous section's end is moved to this section's begin.
                        UpdateSectionDateTime(travelSectionData, travelSectionInputPage.Index - 1);
                    }
                    if (travelSectionInputPage.Index < travelSectionsData.Count - 1)
                    {
                        var value = ExtractDateTimes(travelSectionsData[travelSectionInputPage.Index + 1]);
                        if (value.Item2 <= endSection)
                        {
                            throw new SaveDataException(Language.GetTextById(199, "Ende dieses Abschnitts muss vor dem Ende des nachfolgenden Abschnitts liegen!"));
                        }
                        // false moves the next section's begin to this section's end, and its
                        // bills move with it.
                        UpdateSectionDateTime(travelSectionData, travelSectionInputPage.Index + 1, false);
                    }

                    travelSectionsData[travelSectionInputPage.Index] = travelSectionData;
                    travelSectionInputPage.DataArray = travelSectionsData[travelSectionInputPage.Index];
                }
            }
        }

        /// <summary>
        /// Parses begin and end from the four fields. The begin needs both a date and a time. An
        /// end time without an end date takes the begin date and writes it back into "datbis", and
        /// a missing end time means 23:59:59. Example: begin 08:00 and an end of 07:00 with no end
        /// date give the same date and fail with 193.
        /// </summary>
        private Tuple<DateTime, DateTime> ComputeAndCheckDateTimes(List<DisplayfieldModel> data)
        {
            DateTime endDateTime;
            var beginDate = GetDisplayedValue(data, "datvon");
            var beginTime = GetDisplayedValue(data, "zeitvon");
            var endDate = GetDisplayedValue(data, "datbis");
            var endTime = GetDisplayedValue(data, "zeitbis");
            if (DateTime.TryParseExact(beginDate, "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var beginDateTime))
            {
                if (TimeSpan.TryParse(beginTime, out var beginTimeSpan))
                {
                    beginDateTime = beginDateTime + beginTimeSpan;
                    if (TimeSpan.TryParse(endTime, out var endTimeSpan))
                    {
                        if (string.IsNullOrEmpty(endDate))
                        {
                            // if just end time is specified, assume same end date that begin date
                            endDate = beginDate;
                            FindModel(data, "datbis").Value = beginDate;
                        }
                    }
                    else
                    {
                        endTimeSpan = new TimeSpan(23, 59, 59);
                    }

                    // When the end date does not parse, the out value stays DateTime.MinValue and
                    // no order check runs, so the caller gets MinValue as the end.
                    if (DateTime.TryParseExact(endDate, "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out endDateTime))
                    {
                        endDateTime = endDateTime + endTimeSpan;
                        if (endDateTime <= beginDateTime)
                        {
                            throw new SaveDataException(Language.GetTextById(193, "Ende Datum und Zeit muss größer als Beginn Datum und Zeit sein."));
                        }
                    }
                }
                else
                {
                    throw new SaveDataException(Language.GetTextById(192, "Beginn Datum und Zeit dürfen nicht leer sein."));
                }
            }
            else
            {
                throw new SaveDataException(Language.GetTextById(192, "Beginn Datum und Zeit dürfen nicht leer sein."));
            }

            return new Tuple<DateTime, DateTime>(beginDateTime, endDateTime);
        }

        /// <summary>
        /// true moves the target section's end to the given data's begin. false moves the target's
        /// begin to the data's end and moves the target's bills with it. The target's page slot is
        /// cleared afterwards.
        /// </summary>
        private void UpdateSectionDateTime(List<DisplayfieldModel> travelSectionData, int travelSectionIndex, bool shouldUpdateToDateTime = true)
        {
            DisplayfieldModel targetDate;
            DisplayfieldModel targetTime;
            DisplayfieldModel sourceDate;
            DisplayfieldModel sourceTime;

            if (shouldUpdateToDateTime)
            {
                targetDate = FindModel(travelSectionsData[travelSectionIndex], "datbis");
                targetTime = FindModel(travelSectionsData[travelSectionIndex], "zeitbis");
                sourceDate = FindModel(travelSectionData, "datvon");
                sourceTime = FindModel(travelSectionData, "zeitvon");
            }
            else
            {
                targetDate = FindModel(travelSectionsData[travelSectionIndex], "datvon");
                targetTime = FindModel(travelSectionsData[travelSectionIndex], "zeitvon");
                sourceDate = FindModel(travelSectionData, "datbis");
                sourceTime = FindModel(travelSectionData, "zeitbis");
                var countryCodeModel = FindModel(travelSectionsData[travelSectionIndex], "countryCodeInternalField");
                if (countryCodeModel == null)
                {
                    // Bills are matched by country code. The code is taken from
                    // "countryCodeInternalField", then from "land", then from the user's trip
                    // country.
                    countryCodeModel = FindModel(travelSectionsData[travelSectionIndex], "land");
                }
                UpdateDateTimeOfExpenses(targetDate.Value, sourceDate.Value, targetTime.Value, sourceTime.Value, countryCodeModel?.Value ?? SessionHandling.Instance?.LoggedOnUser?.TripCountry, true, true);
            }

            if (targetDate != null)
            {
                targetDate.Value = sourceDate.Value;
            }
            if (targetTime != null)
            {
                targetTime.Value = sourceTime.Value;
            }
            // The built page still shows the old dates. With a null slot it is rebuilt from the
            // updated data the next time it is opened or submitted.
            travelSections[travelSectionIndex] = null;
        }

        private Tuple<DateTime, DateTime> ExtractDateTimes(List<DisplayfieldModel> travelData, bool addMaxToTimeWhenNull = true) 
            => new Tuple<DateTime, DateTime>(ExtractBeginDateTime(travelData), ExtractEndDateTime(travelData, addMaxToTimeWhenNull));

        private DateTime ExtractBeginDateTime(List<DisplayfieldModel> data) => ExtractDateTime(data, "datvon", "zeitvon");

        /// <summary>
        /// An end date that is missing or does not parse means an open end, DateTime.MaxValue. A
        /// date without a time gives midnight, or the day's last millisecond when the flag is set.
        /// </summary>
        private DateTime ExtractEndDateTime(List<DisplayfieldModel> data, bool addMaxToTimeWhenNull = true)
        {
            var dateEnd = GetDisplayedValue(data, "datbis");
            var timeEnd = GetDisplayedValue(data, "zeitbis");

            DateTime dateToCheckEnd = DateTime.MaxValue;

            if (DateTime.TryParseExact(dateEnd, "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var endDay))
            {
                dateToCheckEnd = endDay;

                // TimeSpan.TryParse uses the current culture, so "17:30" adds 17 hours 30 minutes.
                if (TimeSpan.TryParse(timeEnd, out var endTime))
                {
                    dateToCheckEnd = dateToCheckEnd + endTime;
                }
                else if (addMaxToTimeWhenNull)
                {
                    // if unspecified, travel is supposed to end at the end of the day
                    // so just add the maximum timespan of the day to have really the end
                    dateToCheckEnd = dateToCheckEnd.AddMilliseconds(TimeSpan.TicksPerDay / TimeSpan.TicksPerMillisecond - 1);
                }
            }
            return dateToCheckEnd;
        }

        /// <summary>
        /// Load error handler for the Init calls in CheckForProgress. It shows a message and
        /// re-enables the buttons, but only while a user is logged on.
        /// </summary>
        void HandleTravelDetailsLoadingError(Exception ex)
        {
            if (SessionHandling.Instance.LoggedOnUser != null)
            {
                if (Xamarin.Forms.Application.Current.MainPage is MasterDetailPage master && master.Detail is NavigationPage navigationPage)
                {
                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(navigationPage.CurrentPage,
                        new Message
                        {
                            Title = "Fehler",
                            TitleId = 25,
                            Text = "Reisedetails konnten nicht befüllt werden.",
                            TextId = 212,
                            ConfirmText = "OK",
                            ConfirmTextId = 24
                        }
                    );
                }

                foreach (var button in autoTranslationButtons)
                {
                    Device.BeginInvokeOnMainThread(() => button.IsEnabled = true);
                }
            }
        }

        /// <summary>
        /// Continue action of the initial tabbed page: it stores the accounting values, writes the
        /// first section, records its values as the baseline for change detection and switches to
        /// TravelSectionContinueAction. SaveData then replaces the tabs with the summary page.
        /// </summary>
        void ContinueInitialTravelInput(Page page)
        {
            try
            {
                if(accountingInputPage != null)
                {
                    accountingData = accountingInputPage.Values;
                    accountingInputPage.DataArray = accountingData;
                }
                RefreshAccounting();
                // selectedTravelSection is still -1, so every read of the property below returns
                // the same initial page.
                WriteIntoTravelSectionData(TravelSectionInputPage);
                TravelSectionInputPage.OldCountry = TravelSectionInputPage.Country;
                TravelSectionInputPage.OldFromDate = TravelSectionInputPage.FromDate;
                TravelSectionInputPage.OldToDate = TravelSectionInputPage.ToDate;
                TravelSectionInputPage.OldFromTime = TravelSectionInputPage.FromTime;
                // From here on, saving this page follows the same checks as any other edited
                // section.
                TravelSectionInputPage.ActionToContinue = (p) => TravelSectionContinueAction(p, TravelSectionInputPage);

                RefreshDisplay();
                // save date always
                SaveData(page);
            }
            catch (SaveDataException ex)
            {
                if (page is InputPage input)
                {
                    input.ShouldRefresh = true;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        input.ContinueIsEnabled = true;
                        input.InputPanelIsEnabled = true;
                    });
                }

                Com.Sage.AllaRix.Reusable.Display.MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(page,
                    new Message
                    {
                        Title = "Fehler",
                        TitleId = 25,
                        Text = ex.Message,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    });
            }
        }
    }

}
