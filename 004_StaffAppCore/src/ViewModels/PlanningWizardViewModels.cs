using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Nfc;
using StaffApp.Core.Helpers;
using StaffApp.Core.Messaging;
using StaffApp.Core.Store;
using StaffApp.Core.ViewModels.Questions;
using StaffApp.Core.Views;
using StaffApp.Core.Views.Questions.Base;
using Unity;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace StaffApp.Core.ViewModels
{

    /// <summary>
    /// Step-by-step wizard for everything related to starting an registration
    /// of a planning (multiple planning). Navigates step by step through the
    /// Nfc scan and the start questions.
    /// </summary>
    public class StartPlanningWizard : IStartPlanningWizard
    {
        /// <summary>
        /// Planning, registration, navigation and distance are captured once from the parent view
        /// model, so later changes on the parent are not seen by this wizard.
        /// </summary>
        private readonly Planning _planningModel;
        private readonly ExecutionRegistration _registrationModel;
        private readonly PlanningDetailViewModel _parentViewModel;
        private readonly INavigation _navigator;
        private readonly INfcTagScanner _nfcTagScanner;
        private readonly IStore<List<FeedbackItem>> _feedbackItemStore;
        private readonly IStore<List<ExecutionRegistration>> _registrationStore;
        private readonly Page[] _navigationStackBeforeStarting;
        private readonly double? _distance;
        private readonly IAppLog _appLog;

        public StartPlanningWizard(PlanningDetailViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            this._parentViewModel = viewModel;
            this._planningModel = viewModel.Planning;
            this._registrationModel = viewModel.Registration;
            this._navigator = viewModel.Navigation;
            this._distance = viewModel.Distance;
            this._nfcTagScanner = UnityConfig.Container.Resolve<INfcTagScanner>();

            var storafeFactory = UnityConfig.Container.Resolve<IStorageFactory>();
            this._feedbackItemStore = storafeFactory.GetListStore<FeedbackItem>(false);
            this._registrationStore = storafeFactory.GetListStore<ExecutionRegistration>(false);

            // Snapshot of the stack depth before any wizard page is pushed.
            // GoBackToPlanningDetailView trims back to this depth. A null navigator gives an empty
            // snapshot, and Show then returns false before it navigates.
            this._navigationStackBeforeStarting = this._navigator?.NavigationStack?.ToArray() ?? new Page[0];

            this._appLog = UnityConfig.Container.Resolve<IAppLog>();
        }

        /// <summary>
        ///     Starts the registration wizard. This method will wait till the
        ///     wizard has finished and returns whether it was completed.
        /// </summary>
        /// <returns>
        ///     True if all necessary steps could successfully be
        ///     fulfilled. False if the Wizard Step was aborted.
        /// </returns>
        public async Task<Boolean> Show()
        {
            // additional safety is better than unseen exceptions.
            if (this._navigator == null)
            {
                return false;
            }

            // check NFC first. If not ok we can state in which status we are with the registration
            if (this._planningModel.LocationCheckMethod == LocationCheckMethod.NfcCheckRequired)
            {
                // NfcCheckRequired has no GPS fallback. Without NFC the start is refused and the
                // user goes back to the detail page.
                var nfcOk = this._nfcTagScanner.IsNfcAvailable();
                if (nfcOk)
                {
                    // The scan result is not used here. With allowRegistraterProblem false, the
                    // flow goes on to the questions once the scan page completes.
                    await this.HandleNfcFlow(false);
                }
                else
                {
                    this._parentViewModel.ShowNotification(new SimpleNotificationMessage("NFC_NOTAVAILABLE"));

                    // wheather we start or not is not relevant. We need to leave the
                    //  wizard and leave the user the chance to either try the nfc scann again
                    //  or to allow gps to go through (and flag active flag in store leave
                    //  expert settings)
                    await this.GoBackToPlanningDetailView();
                    return false;
                }
            }
            else if (this._planningModel.LocationCheckMethod == LocationCheckMethod.NfcCheckRequiredThenGpsCheckRequiredIfNoNfcAvailable)
            {
                // A null value means the NFC scan succeeded. Any value means GPS must decide
                // instead.
                LocationCheckRegistrationProblem? locationCheckRegistrationProblem = null;
                if (this._nfcTagScanner.IsNfcAvailable())
                {
                    locationCheckRegistrationProblem = await this.HandleNfcFlow(true);
                }
                else
                {
                    // No NFC hardware counts as a scan problem, so the GPS check below runs.
                    locationCheckRegistrationProblem = LocationCheckRegistrationProblem.ProblemOccured;
                }

                // if location check registration problem is set, the nfc scan failed.
                // e.g. no Nfc or invalid Nfc Tag was scanned. In this case fall back to Gps check
                if (locationCheckRegistrationProblem.HasValue)
                {
                    // The GPS check runs only as a fallback. A good NFC scan skips it.
                    if (!this.ValidateGeolocationProximity())
                    {
                        await this.GoBackToPlanningDetailView();
                        return false;
                    }
                }
            }
            else if (this._planningModel.LocationCheckMethod == LocationCheckMethod.GpsCheckRequired)
            {
                // Without a distance, or outside the tolerance, the start is refused and nothing
                // is saved.
                if (!this.ValidateGeolocationProximity())
                {
                    await this.GoBackToPlanningDetailView();
                    return false;
                }
            }

            // Taken after the location check but before the questions, so WorkStartTime is when
            // presence was confirmed, not when the answers were finished.
            var startTime = DateTime.Now;
            var answeringQuestionsResult = await this.HandleAnsweringQuestionsWhenStartingPlanning();
            if (answeringQuestionsResult)
            {

                // Photos are flattened into the feedback list before saving, so the stored
                // registration holds them as plain items.
                this._registrationModel.StartExecution.FeedbackItems = this._registrationModel.StartExecution.FeedbackItems.FlattenPhotos().ToList();
                this._registrationModel.StartExecution.WorkStartTime = startTime;
                this._registrationModel.StartExecution.IsSynced = false;
                // Pending is cleared only on a completed start. An aborted question flow leaves
                // the stored registration untouched.
                this._registrationModel.Pending = false;

                // Registrations are matched by their planning guids joined with ";", so one
                // registration can cover several plannings.
                await this._registrationStore.Update(this._registrationModel, x => string.Join(";", x.PlanningGuids));

                this._appLog.LogEvent("HandledAnsweringQuestionsWhenStartingPlanning", string.Join(",", this._registrationModel.PlanningGuids));
            }

            // The wizard always returns to the detail page, whether the questions were completed
            // or cancelled.
            await this.GoBackToPlanningDetailView();
            return answeringQuestionsResult;
        }

        /// <summary>
        /// Checks whether distance were determined and if so if the distance is within
        /// the GPS tolerance of the site.
        /// </summary>
        /// <returns>True if the distance could be determined and lies within the tolerance.</returns>
        private Boolean ValidateGeolocationProximity()
        {
            // A missing position is refused in the same way as an out-of-range one. Both cases log
            // the same event.
            if (!this._distance.HasValue)
            {
                this._parentViewModel.ShowNotification(
                    new SimpleNotificationMessage("LOCATION_COULD_NOT_BE_DETERMINED"));
                this._appLog.LogEvent("GeoValidateNOK_Start", this._planningModel.ReferenceGuid);
                return false;
            }

            // The tolerance itself still passes. With a tolerance of 100 and a distance of exactly
            // 100 the check passes, while 100.5 fails.
            if (this._distance.Value > this._parentViewModel.GpsTolerance)
            {
                this._parentViewModel.ShowNotification(new SimpleNotificationMessage("LOCATION_NOT_IN_RANGE"));
                this._appLog.LogEvent("GeoValidateNOK_Start", this._planningModel.ReferenceGuid);
                return false;
            }

            this._appLog.LogEvent("GeoValidateOK_Start", this._planningModel.ReferenceGuid);
            return true;
        }

        /// <summary>
        /// Handles the navigation flow of answering the questions when starting
        /// a planning. A little bit more complicated than just navigating the
        /// user to the correct page.
        /// </summary>
        /// <returns>True if the questions were answered or need not be answered.</returns>
        private async Task<Boolean> HandleAnsweringQuestionsWhenStartingPlanning()
        {
            var allFeedbackItems = await this._feedbackItemStore.Load();
            // Only start questions for this planning's contract category are shown, in SortIndex
            // order.
            var questions = allFeedbackItems
                .Where(fi => fi.ContractCategoryGuid == this._planningModel.ContractCategoryGuid
                          && fi.Location == FeedbackItemLocation.Start)
                .OrderBy(fi => fi.SortIndex).ToList();

            // No feedback item questions have to be answered when starting.
            // Hence immediately return
            if (!questions.Any())
            {
                return true;
            }

            // The prompt appears only when the planning asks for it. Otherwise the questions are
            // pushed without asking.
            if (this._planningModel.AskAnswerFeedBackQuestions)
            {
                var answerQuestions = await this._parentViewModel.DisplayAlert(
                    this._parentViewModel.Localizations["HandleFeedbackQuestions_Text"],
                    this._parentViewModel.Localizations["HandleFeedbackQuestions_AnswerQuestions"],
                    this._parentViewModel.Localizations["Yes_Text"],
                    this._parentViewModel.Localizations["No_Text"]);
                if (!answerQuestions)
                {
                    this._appLog.LogEvent("RegistrationStartWizardSkipFeedbackAnswers", string.Join(";", this._registrationModel.PlanningGuids));
                    // Declining counts as success, so the start goes ahead without any answers.
                    return true;
                }

                this._appLog.LogEvent("RegistrationStartWizardHandleFeedbackAnswers", string.Join(";", this._registrationModel.PlanningGuids));
            }

            // The questions view model completes this source. True means answered, false means
            // cancelled, and the wizard waits here until either happens.
            var answerQuestionsTaskCompletionSource = new TaskCompletionSource<Boolean>();
            var qvm = new QuestionsContainerViewModel(
                this._planningModel,
                this._registrationModel,
                questions,
                answerQuestionsTaskCompletionSource);
            var containerView = ViewFactory.CreateView<QuestionsContainer>(qvm);
            await this._navigator.PushAsync(containerView);

            // Remove nfc tag reader views so they won't become invisible
            //  and user wont press pop button several times to get back
            //  to the planning overview.
            foreach (var page in this._navigator
                                      .NavigationStack.ToArray()
                                      .Where(page => page.GetType() == typeof(ScanNfcTagView))
            )
            {
                this._navigator.RemovePage(page);
            }

            if (await answerQuestionsTaskCompletionSource.Task)
            {
                this._appLog.LogEvent("feedbackitemscompleted", string.Join(";", this._registrationModel.PlanningGuids));
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Starts the nfc scanner logic.
        /// </summary>
        /// <returns>Location Check Registration Problem if either an error occurred or Nfc scanner was diabled..</returns>
        private async Task<LocationCheckRegistrationProblem?> HandleNfcFlow(Boolean allowRegistraterProblem)
        {
            // The scan view model completes this source. Null means the tag was accepted, and a
            // value means a location problem was allowed through.
            var nfcTagScanningTaskCompletionSource = new TaskCompletionSource<LocationCheckRegistrationProblem?>();
            var view = ViewFactory.CreateView<ScanNfcTagView>(
                new ScanNfcTagViewModel(
                    this._nfcTagScanner,
                    this._registrationModel, 
                    this._registrationStore,
                    this._planningModel.SiteTagUuid, 
                    "", 
                    true, 
                    allowRegistraterProblem,
                    nfcTagScanningTaskCompletionSource));

            await this._navigator.PushAsync(view);
            return await nfcTagScanningTaskCompletionSource.Task;
        }

        private async Task GoBackToPlanningDetailView()
        {
            // Nothing was pushed since the wizard started, so there is nothing to pop.
            if (this._navigator.NavigationStack.Count <= this._navigationStackBeforeStarting.Length)
            {
                return;
            }

            // This removes every page above the snapshot except the top one, then PopAsync
            // animates the top one away. For example, with 2 pages before and 5 now, indexes 3 and
            // 2 are removed, leaving pages 0, 1 and 4, and the pop leaves 0 and 1.
            for (var i = this._navigator.NavigationStack.Count - 2; i >= this._navigationStackBeforeStarting.Length; i--)
            {
                // This keeps at least one page, so the root page is never removed.
                if (this._navigator.NavigationStack.Count > 1)
                {
                    this._navigator.RemovePage(this._navigator.NavigationStack[i]);
                }
            }
            await this._navigator.PopAsync();
        }
    }

    /// <summary>
    /// Step-by-step wizard for everything related to stopping an registration
    /// of a planning (multiple planning). Navigates step by step through the
    /// stop questions, the nfc scan and finally stoping the registration.
    /// </summary>
    public partial class StopPlanningWizard
    {
        private readonly Planning _planningModel;
        private readonly PlanningDetailViewModel _parentViewModel;
        private readonly ExecutionRegistration _registrationModel;
        private readonly INavigation _navigator;
        private readonly double? _distance;
        private readonly double _gpsTolerance;
        private readonly INfcTagScanner _nfcTagScanner;
        private readonly IStore<List<FeedbackItem>> _feedbackItemStore;
        private readonly IStore<List<ExecutionRegistration>> _registrationStore;
        private readonly Page[] _navigationStackBeforeStarting;
        private readonly IAppLog _appLog;

        public StopPlanningWizard(PlanningDetailViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            this._parentViewModel = viewModel;
            this._planningModel = viewModel.Planning;
            this._registrationModel = viewModel.Registration;
            this._navigator = viewModel.Navigation;
            this._distance = viewModel.Distance;
            this._gpsTolerance = viewModel.GpsTolerance;
            this._nfcTagScanner = UnityConfig.Container.Resolve<INfcTagScanner>();

            var storafeFactory = UnityConfig.Container.Resolve<IStorageFactory>();
            this._feedbackItemStore = storafeFactory.GetListStore<FeedbackItem>(false);
            this._registrationStore = storafeFactory.GetListStore<ExecutionRegistration>(false);

            // Unlike the start wizard, this line reads the stack without a null check on the
            // navigator.
            this._navigationStackBeforeStarting = this._navigator.NavigationStack.ToArray();

            this._appLog = UnityConfig.Container.Resolve<IAppLog>();
        }

        public async Task<Boolean> Show()
        {
            // Aswering questions first
            var answeringQuestionsResult = await this.HandleAnsweringQuestionsWhenStoppingPlanning();
            if (!answeringQuestionsResult)
            {
                await this.GoBackToPlanningDetailView();
                return false;
            }

            // Check NFC first. If not ok we can state in which status we are
            //  with the registration.
            // NfcCheckRequired if NFC required. If not present fail the complete
            //  process.
            // NfcCheckRequiredThenGpsCheckRequiredIfNoNfcAvailable if NFC required
            //  and if NFC is not present fall back to GPS check
            if (this._planningModel.LocationCheckMethod == LocationCheckMethod.NfcCheckRequired
                || this._planningModel.LocationCheckMethod == LocationCheckMethod.NfcCheckRequiredThenGpsCheckRequiredIfNoNfcAvailable)
            {
                var nfcOk = this._nfcTagScanner.IsNfcAvailable();
                if (nfcOk)
                {
                    // A scan problem may be accepted only in the combined NFC/GPS mode. The scan
                    // result is not read here, because the scan view model gets the registration
                    // and its store.
                    await this.HandleNfcFlow(this._planningModel.LocationCheckMethod == LocationCheckMethod.NfcCheckRequiredThenGpsCheckRequiredIfNoNfcAvailable);
                    await this.GoBackToPlanningDetailView();
                }
                else
                {
                    if (this._planningModel.LocationCheckMethod == LocationCheckMethod.NfcCheckRequiredThenGpsCheckRequiredIfNoNfcAvailable)
                    {
                        // Not available therefore proceed with GPS
                        this._registrationModel.StopExecution.FeedbackItems = this._registrationModel.StopExecution.FeedbackItems.FlattenPhotos()
                            .ToList();

                        this._registrationModel.StopExecution.WorkEndTime = DateTime.Now;
                        this._registrationModel.StopExecution.LocationCheckProblem = LocationCheckRegistrationProblem.ProblemOccured;
                        this._registrationModel.StopExecution.IsSynced = false;
                        this._registrationModel.ConfirmPlanningSynchronized.IsSynced = false;

                        var planningGuids = string.Join(";", this._registrationModel.PlanningGuids);
                        // The stored entry with the same joined guid key is replaced. Only the
                        // first match is removed, and the new entry is appended at the end.
                        var allRegistrations = await this._registrationStore.Load();
                        var entry = allRegistrations.FirstOrDefault(
                            registration => string.Join(";", registration.PlanningGuids) == planningGuids);
                        if (entry != null)
                        {
                            allRegistrations.Remove(entry);
                        }

                        allRegistrations.Add(this._registrationModel);

                        await this._registrationStore.SaveChanges(allRegistrations);

                        this._appLog.LogEvent("HandledAnsweringQuestionsWhenStoppingPlanning", string.Join(",", this._registrationModel.PlanningGuids));
                    }
                    else
                    {
                        this._parentViewModel.ShowNotification(new SimpleNotificationMessage("NFC_NOTAVAILABLE"));

                        // wheather we start or not is not relevant. We need to leave the
                        //  wizard and leave the user the chance to either try the nfc scann again
                        //  or to allow gps to go through (and flag active flag in store leave
                        //  expert settings)

                        return false;
                    }

                    await this.GoBackToPlanningDetailView();
                }
            }
            else
            {
                // The GPS result is written only when no location problem was recorded before.
                // Methods other than GpsCheckRequired save the stop without any check.
                if (this._planningModel.LocationCheckMethod == LocationCheckMethod.GpsCheckRequired
                    && this._registrationModel.StopExecution.LocationCheckProblem == null)
                {
                    this._registrationModel.StopExecution.LocationCheckProblem = this.ValidateGeolocationProximity();
                }

                // Also do we get there when your phone has problems to position you
                this._registrationModel.StopExecution.WorkEndTime = DateTime.Now;
                this._registrationModel.StopExecution.IsSynced = false;
                this._registrationModel.ConfirmPlanningSynchronized.IsSynced = false;

                var planningGuids = string.Join(";", this._registrationModel.PlanningGuids);
                var allRegistrations = await this._registrationStore.Load();
                var entry = allRegistrations.FirstOrDefault(
                    registration => string.Join(";", registration.PlanningGuids) == planningGuids);
                if (entry != null)
                {
                    allRegistrations.Remove(entry);
                }

                allRegistrations.Add(this._registrationModel);

                await this._registrationStore.SaveChanges(allRegistrations);

                // This sets WorkEndTime again to a later time and clears Pending, which the save
                // above leaves unchanged.
                await this.UpdateEndTime();
                await this.GoBackToPlanningDetailView();
            }

            return true;
        }

        private async Task UpdateEndTime()
        {
            this._registrationModel.StopExecution.WorkEndTime = DateTime.Now;
            this._registrationModel.StopExecution.IsSynced = false;
            this._registrationModel.ConfirmPlanningSynchronized.IsSynced = false;
            this._registrationModel.Pending = false;

            var planningGuids = string.Join(";", this._registrationModel.PlanningGuids);
            await this._registrationStore.Update(
                this._registrationModel,
                x => string.Join(";", x.PlanningGuids) == planningGuids);
        }

        /// <summary>
        /// Handles the navigation flow of answering the questions when stopping
        /// a planning. A little bit more complicated than just navigating the
        /// user to the correct page.
        /// </summary>
        /// <returns>True if the questions were answered or need not be answered.</returns>
        private async Task<Boolean> HandleAnsweringQuestionsWhenStoppingPlanning()
        {
            var allFeedbackItems = await this._feedbackItemStore.Load();
            var questions = allFeedbackItems
                .Where(fi => fi.ContractCategoryGuid == this._planningModel.ContractCategoryGuid
                          && fi.Location == FeedbackItemLocation.Stop)
                .OrderBy(fi => fi.SortIndex).ToList();

            // No feedback item questions have to be answered when stopping.
            // Hence immediately return
            if (!questions.Any())
            {
                return true;
            }

            if (this._planningModel.AskAnswerFeedBackQuestions)
            {
                var answerQuestions = await this._parentViewModel.DisplayAlert(
                    this._parentViewModel.Localizations["HandleFeedbackQuestions_Text"],
                    this._parentViewModel.Localizations["HandleFeedbackQuestions_AnswerQuestions"],
                    this._parentViewModel.Localizations["Yes_Text"],
                    this._parentViewModel.Localizations["No_Text"]);
                if (!answerQuestions)
                {
                    this._appLog.LogEvent("RegistrationStopWizardSkipFeedbackAnswers", string.Join(";", this._registrationModel.PlanningGuids));
                    return true;
                }

                this._appLog.LogEvent("RegistrationStopWizardHandleFeedbackAnswers", string.Join(";", this._registrationModel.PlanningGuids));
            }

            var answerQuestionsTaskCompletionSource = new TaskCompletionSource<Boolean>();
            var qvm = new QuestionsContainerViewModel(
                this._planningModel,
                this._registrationModel,
                questions,
                answerQuestionsTaskCompletionSource);
            var containerView = ViewFactory.CreateView<QuestionsContainer>(qvm);
            await this._navigator.PushAsync(containerView);
            

            if (await answerQuestionsTaskCompletionSource.Task)
            {
                this._appLog.LogEvent("feedbackitemscompleted", string.Join(";", this._registrationModel.PlanningGuids));
                return true;
            }
            else
            {
                return false;
            }
        }

        private async Task HandleNfcFlow(Boolean allowRegistrationProblem)
        {
            var nfcTagScanningTaskCompletionSource = new TaskCompletionSource<LocationCheckRegistrationProblem?>();
            var view = ViewFactory.CreateView<ScanNfcTagView>(
                new ScanNfcTagViewModel(
                    this._nfcTagScanner,
                    this._registrationModel,
                    this._registrationStore,
                    this._planningModel.SiteTagUuid,
                    allowRegistrationProblem ? "" : this._planningModel.Id.ToString(),
                    false,
                    allowRegistrationProblem,
                    nfcTagScanningTaskCompletionSource));

            await this._navigator.PushAsync(view);

            // Delete answering feedback items steps from stack. Otherwise the
            //  user has to press back multiple times till she is back to the
            //  mainpage.
            foreach (var page in this._navigator.NavigationStack.ToArray()
                                               .Where(page => page.GetType() == typeof(QuestionsContainer))
            )
            {
                this._navigator.RemovePage(page);
            }

            // The result is awaited only so that the wizard waits until the scan page finishes.
            await nfcTagScanningTaskCompletionSource.Task;
        }
        

        private async Task GoBackToPlanningDetailView()
        {
            for (var i = this._navigator.NavigationStack.Count - 2; i >= this._navigationStackBeforeStarting.Length; i--)
            {
                // Index 0 is skipped so the root page is never removed. If the stack is no deeper
                // than the snapshot, the loop does nothing and PopAsync still pops one page.
                if (i > 0)
                {
                    this._navigator.RemovePage(this._navigator.NavigationStack[i]);
                }
            }

            await this._navigator.PopAsync();
        }
    }
}
