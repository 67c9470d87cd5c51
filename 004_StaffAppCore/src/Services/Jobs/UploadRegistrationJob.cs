/*
 * Uploads one locally stored work-execution registration to the backend in stages and keeps track
 * of each stage's progress. Process reads the auth token from saved app state and finds the
 * registration whose planning GUIDs, joined with ';', equal its argument. It then sends the start,
 * the unsynced pause/resume entries, photo and signature feedback, the stop and finally the
 * planning confirmation, each only while its IsSynced flag is false. After each stage the
 * registration is written back to the same list store, so flags set before a later exception are
 * kept and a rerun skips finished stages. The helpers log and rethrow exceptions, but an error
 * status only leaves the flag false.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Infrastructure.Shared.Enums;
using Serilog;
using StaffApp.Core.DeviceSpecific;
using StaffApp.Core.Helpers;
using StaffApp.Core.Messaging;
using StaffApp.Core.Services.Contract;
using StaffApp.Core.Store;
using Xamarin.Forms;
using ApiResponseExtensions = StaffApp.Core.Helpers.ApiResponseExtensions;
using FeedbackItemRegistration = StaffApp.Core.Store.FeedbackItemRegistration;

namespace StaffApp.Core.Services.Jobs
{
    /// <summary>
    /// One instance keeps the token from its latest Process call in a field, so overlapping Process
    /// calls on the same instance would share that field.
    /// </summary>
    internal class UploadRegistrationJob : IUploadJob<ExecutionRegistration>
    {
        private readonly IBackendService _backendService;
        private readonly IStorageFactory _storageFactory;
        private readonly IStore<System.Collections.Generic.List<ExecutionRegistration>> _registrationStore;
        private readonly IAppLog _appLog;
        /// <summary>
        /// Empty until Process runs; Process sets it from the stored login state and every upload
        /// helper reads it.
        /// </summary>
        private string _authenticationToken;
        private readonly IImageResizer _imageResizer;

        public string Subject => "UploadRegistration";

        public string Topic { get; set; }

        public UploadRegistrationJob(IBackendService backendService, IStorageFactory storageFactory, IAppLog appLog, IImageResizer imageResizer, string topic)
        {
            _backendService = backendService;
            _storageFactory = storageFactory;
            // The list store is resolved once here and used both to find the registration and to
            // persist progress after each stage.
            _registrationStore = _storageFactory.GetListStore<ExecutionRegistration>(false);
            Topic = topic;
            _appLog = appLog;
            _imageResizer = imageResizer;
        }

        public async Task<ExecutionRegistration> Process(string arguments)
        {
            // The token is re-read on every run, so a token that UploadFailed has cleared in the
            // store is what the next run sends.
            var appState = await _storageFactory.GetItemStore<AppState>(true).Load();
            _authenticationToken = appState.LastKnownLoginState.AuthenticationToken;

            var registrations = await _registrationStore.Load();
            // The argument is the lookup key: PlanningGuids ['a','b'] match only the argument
            // 'a;b', with the order included.
            var registration = registrations.FirstOrDefault(x => string.Join(";", x.PlanningGuids) == arguments);

            if (registration == null)
            {
                // A missing registration is treated as an error rather than an empty result, so
                // the job fails instead of returning null.
                throw new Exception("no registrations found for " + arguments);
            }

            // Sent before any upload, so listeners learn that a sync started even if the first
            // stage throws.
            MessagingCenter.Instance.Send<SimpleNotificationMessage>(new SimpleNotificationMessage("SYNC_REGISTRATION"), "Notifications");

            // The start stage goes first, and the Update after it matches by the same joined-GUID
            // key. The flag is stored even when the upload left it false, for example because
            // there was no WorkStartTime.
            if (!registration.StartExecution.IsSynced)
            {
                await UploadStartExecution(registration.PlanningGuids, registration.StartExecution);
                await _registrationStore.Update(registration, x => string.Join(";", x.PlanningGuids) == string.Join(";", registration.PlanningGuids));
            }

            // ToList takes a snapshot of the unsynced entries before any upload, and a null
            // PauseResumeExecution yields an empty list. Each entry is saved right after its own
            // upload, so earlier entries stay marked if a later one throws.
            foreach (var pauseResumeExecution in registration.PauseResumeExecution?.Where(pr => !pr.IsSynced).ToList() ?? new System.Collections.Generic.List<PauseResumeWorkExecutionRegistration>())
            {
                await UploadPauseResumeExecution(registration.PlanningGuids, pauseResumeExecution);
                await _registrationStore.Update(registration, x => string.Join(";", x.PlanningGuids) == string.Join(";", registration.PlanningGuids));
            }

            // Complex items of the start stage go before those of the stop stage, and both go
            // before the stop registration itself. UploadComplexFeedbackItems saves after each
            // item, so no Update follows here.
            if (registration.StartExecution.ComplexFeedbackItems.Any(fbi => !fbi.IsSynced))
            {
                await UploadComplexFeedbackItems(registration, registration.StartExecution.ComplexFeedbackItems.Where(fbi => !fbi.IsSynced).ToArray());
            }

            if (registration.StopExecution.ComplexFeedbackItems.Any(fbi => !fbi.IsSynced))
            {
                await UploadComplexFeedbackItems(registration, registration.StopExecution.ComplexFeedbackItems.Where(fbi => !fbi.IsSynced).ToArray());
            }

            // UploadStopExecution returns without sending if the start or end time is missing,
            // which leaves the flag false for a later run.
            if (!registration.StopExecution.IsSynced)
            {
                await UploadStopExecution(registration.PlanningGuids, registration);
                await _registrationStore.Update(registration, x => string.Join(";", x.PlanningGuids) == string.Join(";", registration.PlanningGuids));
            }

            // The confirmation is sent last and only once the delivery note is flagged ready;
            // otherwise the registration is returned with this stage still pending.
            if (!registration.ConfirmPlanningSynchronized.IsSynced && registration.DeliveryNoteIsReadyToBeSent)
            {
                await ConfirmPlanningSynchronized(registration.PlanningGuids, registration);
                await _registrationStore.Update(registration, x => string.Join(";", x.PlanningGuids) == string.Join(";", registration.PlanningGuids));
            }

            // The registration is returned even when some stages stayed unsynced because the
            // server answered with an error status.
            return registration;
        }

        /// <summary>
        /// True only for a non-null, non-NaN value whose magnitude is at least 0.001: 0.0004 and
        /// NaN give false, while -51.2 gives true.
        /// </summary>
        public bool IsFilledCoordinate(double? value)
        {
            return value != null
                   && !double.IsNaN(value.Value)
                   && Math.Abs(value.Value) >= 0.001;
        }

        /// <summary>
        /// Maps unfilled coordinates to null, so a zero or NaN reading is sent as no location; 4.35
        /// passes through unchanged.
        /// </summary>
        public double? CleanupCoordinate(double? value)
        {
            if (!IsFilledCoordinate(value))
            {
                return null;
            }
            return value;
        }

        private async Task ConfirmPlanningSynchronized(string[] planningGuids, ExecutionRegistration registration)
        {
            try
            {
                _appLog.LogEvent("ConfirmPlanningSynchronizedSyncBegin", string.Join(",", planningGuids));
                var response = await _backendService.UploadConfirmPlanningSynchronized(_authenticationToken, new Contract.ConfirmPlanningSynchronizedRegistration()
                {
                    PlanningGuids = planningGuids
                });
                // A non-success status leaves IsSynced false without throwing, so Process still
                // returns normally and a later run retries this stage.
                registration.ConfirmPlanningSynchronized.IsSynced = response.IsSuccessStatusCode;
                _appLog.LogEvent("ConfirmPlanningSynchronizedSynced", string.Join(",", planningGuids));
            }
            catch (Exception e)
            {
                // The exception is logged to Serilog and to the app log with the GUIDs, then
                // rethrown. Stages that Process already saved keep their flags.
                Log.Error(e, nameof(ConfirmPlanningSynchronized));
                _appLog.LogError("ConfirmPlanningSynchronizedSyncError", e, string.Join(",", planningGuids));
                throw;
            }
        }

        private async Task UploadPauseResumeExecution(string[] planningGuids, PauseResumeWorkExecutionRegistration pauseResumeExecution)
        {
            try
            {
                _appLog.LogEvent("PauseResumeRegistrationSyncBegin", string.Join(",", planningGuids));

                var pauseResumeRegistration = new PauseResumeTimeRegistration()
                {
                    PlanningGuids = planningGuids,
                    Time = pauseResumeExecution.Time,
                    Latitude = CleanupCoordinate(pauseResumeExecution.Location.Latitude),
                    Longitude = CleanupCoordinate(pauseResumeExecution.Location.Longitude),
                };

                Refit.ApiResponse<string> response;

                // A Pause action goes to the pause endpoint, and any other action value goes to
                // the resume endpoint.
                if (pauseResumeExecution.Action == TimeActionEnum.Pause)
                {
                    response = await _backendService.UploadPausePlanning(_authenticationToken, pauseResumeRegistration);
                }
                else
                {
                    response = await _backendService.UploadResumePlanning(_authenticationToken, pauseResumeRegistration);
                }
                // IsSuccessStatusCode accepts any 2xx status.
                pauseResumeExecution.IsSynced = response.IsSuccessStatusCode;
                _appLog.LogEvent("PauseResumeRegistrationSynced", string.Join(",", planningGuids));
            }
            catch (Exception e)
            {
                Log.Error(e, nameof(UploadPauseResumeExecution));
                _appLog.LogError("PauseResumeRegistrationSyncError", e, string.Join(",", planningGuids));
                throw;
            }
        }

        private async Task UploadStopExecution(string[] planningGuids, ExecutionRegistration registration)
        {
            // Both times are required because the fallbacks below read them with .Value. Without
            // these guards, a missing time would throw InvalidOperationException.
            if (registration.StartExecution.WorkStartTime == null) { return; }
            if (registration.StopExecution.WorkEndTime == null) { return; }

            try
            {
                _appLog.LogEvent("StopRegistrationSyncBegin", string.Join(",", planningGuids));

                if (registration.StopExecution.IsSynced)
                {
                    return;
                }

                var feedbackItems = registration.StopExecution.SimpleFeedbackItems.Select(
                    fi => new Contract.FeedbackItemRegistration()
                    {
                        PlanningGuids = planningGuids,
                        FeedbackItemGuid = fi.FeedbackItemGuid,
                        UniqueIdentifier = fi.UniqueIdentifier,
                        Value = fi.Value
                    }).ToArray();

                // A resource's own times override the stage's. A resource with no start time gets
                // the stage start (for example 08:00), one with no end time gets the stage end,
                // and one with no pause total gets zero.
                var resources = registration.StopExecution.Resources.Select(
                    rsx => new Contract.ResourceRegistration()
                    {
                        ResourceGuid = rsx.ResourceGuid,
                        PlanningGuid = rsx.PlanningGuid,
                        Name = rsx.Name,
                        Type = rsx.Type,
                        WorkStartTime = rsx.WorkStartTime ?? registration.StartExecution.WorkStartTime.Value,
                        WorkEndTime = rsx.WorkEndTime ?? registration.StopExecution.WorkEndTime.Value,
                        WorkPauseTotalTime = rsx.WorkPauseTotalTime ?? TimeSpan.Zero,
                        IsAdded = rsx.IsAdded,
                    }).ToArray();

                var invoiceLines = registration.StopExecution.InvoiceLines.Select(i => new Contract.InvoiceLineRegistration
                {
                    Amount = i.Amount,
                    Description = i.Description,
                    PriceExclVAT = i.PriceExclVAT,
                    VATPercentageGuid = i.VATPercentageGuid,
                    VATPercentage = i.VATPercentage,
                    Unit = i.Unit,
                    ProductGuid = i.ProductGuid,
                    ProductType = i.ProductType,
                    ReferenceGuid = i.ReferenceGuid
                }).ToArray();

                // The job-wide pause total comes from registration.WorkPauseTotalTime, apart from
                // each resource's own pause value, and a null prepayment method is sent as the
                // enum's default value.
                var endTimeRegistration = new EndTimeRegistration()
                {
                    PlanningGuids = planningGuids,
                    WorkStartTime = registration.StartExecution.WorkStartTime.Value,
                    WorkEndTime = registration.StopExecution.WorkEndTime.Value,
                    WorkPauseTotalTime = registration.WorkPauseTotalTime,
                    Latitude = CleanupCoordinate(registration.StopExecution.Location.Latitude),
                    Longitude = CleanupCoordinate(registration.StopExecution.Location.Longitude),
                    LocationCheckProblem = registration.StopExecution.LocationCheckProblem,
                    FeedbackItems = feedbackItems,
                    Resources = resources,
                    AmountPrepaid = registration.StopExecution.AmountPrepaid,
                    PrepayMethod = registration.StopExecution.PrepaymentMethod.GetValueOrDefault(),
                    InvoiceLines = invoiceLines,
                };

                var response = await _backendService.UploadEndPlanning(_authenticationToken, endTimeRegistration);
                // Unlike the other stages, this one requires exactly 200 OK. Another 2xx status
                // such as 204 leaves the stop stage unsynced, and it is sent again on the next
                // run.
                registration.StopExecution.IsSynced = response.StatusCode == System.Net.HttpStatusCode.OK;

                _appLog.LogEvent("StopRegistrationSynced", string.Join(",", planningGuids));
            }
            catch (Exception e)
            {
                Log.Error(e, nameof(UploadStopExecution));
                _appLog.LogError("StopRegistrationSyncError", e, string.Join(",", planningGuids));
                throw;
            }
        }

        private async Task UploadStartExecution(string[] planningGuids, StartWorkExecutionRegistration startExecution)
        {
            // Without a start time nothing is sent and IsSynced stays false, so the stage is tried
            // again on a later run.
            if (startExecution.WorkStartTime == null) { return; }

            try
            {
                _appLog.LogEvent("StartRegistrationSyncBegin", string.Join(",", planningGuids));

                if (startExecution.IsSynced)
                {
                    return;
                }

                // Only simple feedback items travel with the start registration; complex ones are
                // uploaded separately by UploadComplexFeedbackItems.
                var feedbackItems = startExecution.SimpleFeedbackItems.Select(
                    fi =>
                    new Contract.FeedbackItemRegistration()
                    {
                        PlanningGuids = planningGuids,
                        FeedbackItemGuid = fi.FeedbackItemGuid,
                        UniqueIdentifier = fi.UniqueIdentifier,
                        Value = fi.Value
                    }).ToArray();

                var startTimeRegistration = new StartTimeRegistration()
                {
                    PlanningGuids = planningGuids,
                    StartTime = startExecution.WorkStartTime.Value,
                    Latitude = CleanupCoordinate(startExecution.Location.Latitude),
                    Longitude = CleanupCoordinate(startExecution.Location.Longitude),
                    LocationCheckProblem = startExecution.LocationCheckProblem,
                    FeedbackItems = feedbackItems
                };
                var response = await _backendService.UploadStartPlanning(_authenticationToken, startTimeRegistration);

                startExecution.IsSynced = response.IsSuccessStatusCode;

                _appLog.LogEvent("StartRegistrationSynced", string.Join(",", planningGuids));
            }
            catch (Exception e)
            {
                Log.Error(e, nameof(UploadStartExecution));
                _appLog.LogError("StartRegistrationSyncError", e, string.Join(",", planningGuids));
                throw;
            }
        }

        /// <summary>
        /// Receives only items that are still unsynced. Photos items are handled first and
        /// Signature items second, while items of any other field type are left untouched and stay
        /// unsynced.
        /// </summary>
        private async Task UploadComplexFeedbackItems(ExecutionRegistration registration, FeedbackItemRegistration[] feedbackItems)
        {
            // Becomes true if at least one item synced fully, and decides whether the single
            // summary event at the end is logged.
            var itemsUploaded = false;
            var planningGuids = string.Join(",", registration.PlanningGuids);

            foreach (var feedbackItem in feedbackItems.Where(x => x.FieldType == FeedbackItemFieldType.Photos))
            {
                // An empty value has nothing to upload, so the item is marked synced without
                // sending a request.
                if (string.IsNullOrWhiteSpace(feedbackItem.Value))
                {
                    feedbackItem.IsSynced = true;
                    continue;
                }
                // The value holds file paths separated by ';', and each path is uploaded as its
                // own numbered photo.
                var pictures = feedbackItem.Value.Split(';');
                try
                {
                    _appLog.LogEvent("UploadFeedbackPhotoBefore", string.Join(",", planningGuids));
                    var number = 0;
                    var syncSuccessful = true;

                    foreach (var picture in pictures)
                    {
                        var result = await UploadPicture(registration.PlanningGuids, picture, number, feedbackItem);
                        // One failed picture leaves the whole item unsynced. On the next run all
                        // of its pictures are sent again, including the ones that succeeded.
                        syncSuccessful &= result;
                        number++;
                    }

                    feedbackItem.IsSynced = syncSuccessful;
                    itemsUploaded |= syncSuccessful;
                    // Saved after each item, so an exception on a later item keeps this item's
                    // flag.
                    await _registrationStore.Update(registration, x => string.Join(";", x.PlanningGuids) == string.Join(";", registration.PlanningGuids));
                }
                catch (Exception e)
                {
                    Log.Error(e, "UploadFeedbackPhotoError");
                    _appLog.LogError("UploadFeedbackPhotoError", e, planningGuids);
                    throw;
                }
            }

            foreach (var feedbackItem in feedbackItems.Where(x => x.FieldType == FeedbackItemFieldType.Signature))
            {
                if (string.IsNullOrWhiteSpace(feedbackItem.Value))
                {
                    feedbackItem.IsSynced = true;
                    continue;
                }
                try
                {
                    _appLog.LogEvent("UploadSignatureBefore", planningGuids);
                    // The signature value is sent unchanged, whereas photos are read from disk and
                    // encoded first.
                    var response =
                        await _backendService.UploadSignature(_authenticationToken,
                            new Contract.FeedbackItemRegistration()
                            {
                                FeedbackItemGuid = feedbackItem.FeedbackItemGuid,
                                UniqueIdentifier = feedbackItem.UniqueIdentifier,
                                PlanningGuids = registration.PlanningGuids,
                                Value = feedbackItem.Value
                            });
                    var serverDate = response.ServerDateTime();
                    feedbackItem.IsSynced = response.IsSuccessStatusCode;
                    itemsUploaded |= response.IsSuccessStatusCode;
                    await _registrationStore.Update(registration, x => string.Join(";", x.PlanningGuids) == string.Join(";", registration.PlanningGuids));
                }
                catch (Exception e)
                {
                    Log.Error(e, "UploadSignatureError");
                    _appLog.LogError("UploadSignatureError", e, planningGuids);
                    throw;
                }
            }

            if (itemsUploaded)
            {
                _appLog.LogEvent("UploadFeedbackItem", planningGuids);
            }
        }

        /// <summary>
        /// Returns true when the path has no file or yields an empty encoding, so a missing picture
        /// does not stop the item from being marked synced.
        /// </summary>
        private async Task<bool> UploadPicture(string[] planningGuids, string picture, int number, FeedbackItemRegistration feedbackItem)
        {
            if (File.Exists(picture) == false) return true;
            var base64Image = LoadImageIntoBase64(picture, planningGuids);
            if (string.IsNullOrEmpty(base64Image)) return true;

            // Each picture gets an indexed identifier: for item 'abc', the pictures are sent as
            // 'abc_0', 'abc_1' and so on, in split order.
            var response = await _backendService.UploadFeedbackPhoto(_authenticationToken, new Contract.FeedbackItemRegistration()
                                {
                                    FeedbackItemGuid = feedbackItem.FeedbackItemGuid,
                                    PlanningGuids = planningGuids,
                                    UniqueIdentifier = $"{feedbackItem.UniqueIdentifier}_{number}",
                                    Value = base64Image
                                });
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// SYNC_REGISTRATION_FINISHED goes out on every call, and PLANNING_SYNCED only when an item
        /// was passed in.
        /// </summary>
        public async Task PostProcess(ExecutionRegistration item)
        {
            MessagingCenter.Instance.Send<SimpleNotificationMessage>(new SimpleNotificationMessage("SYNC_REGISTRATION_FINISHED"), "Notifications");

            if (item == null) { return; }

            MessagingCenter.Instance.Send<SimpleNotificationMessage>(new SimpleNotificationMessage("PLANNING_SYNCED"), "Notifications");
        }

        /// <summary>
        /// Returns true for every exception without inspecting it.
        /// </summary>
        public bool PostUploadFailed(Exception postDownloadException)
        {
            return true;
        }

        /// <summary>
        /// Only 401 and 403 trigger any action, and the method returns true for every status.
        /// </summary>
        public bool UploadFailed(Refit.ApiException exception)
        {
            if (exception.StatusCode == System.Net.HttpStatusCode.Unauthorized
                || exception.StatusCode == System.Net.HttpStatusCode.Forbidden)
            {
                Log.Error(exception, "Login authentication failed");
                // On an auth rejection the stored login is reset. The token is emptied, the
                // initial-config, feedback-item and profile-picture flags are cleared, the token
                // info is replaced and localizations are flagged for refresh.
                var appStateStore = _storageFactory.GetItemStore<AppState>(true);
                appStateStore.Load(appState =>
                {
                    appState.LastKnownLoginState.AuthenticationToken = "";
                    appState.LastKnownLoginState.HasInitialConfig = false;
                    appState.LastKnownLoginState.HasInitialGlobalConfig = false;
                    appState.LastKnownLoginState.HasInitialFeedbackItems = false;
                    appState.LastKnownLoginState.HasProfilePicture = false;
                    appState.LastKnownLoginState.Token = new TokenInfo();
                    appState.LastKnownLoginState.MustRefreshLocalizations = true;
                    // SaveChangesAsync is not awaited, so the broadcast below goes out without
                    // waiting for the save to finish.
                    appStateStore.SaveChangesAsync(appState);

                    // Listeners on the 'AppState' key receive the reset state object.
                    MessagingCenter.Instance.Send<AppStateMessage>(new AppStateMessage() { State = appState }, "AppState");
                });
            }

            return true;
        }

        /// <summary>
        /// Reads the file, passes the bytes to ResizeImage with 1000 and 1000, and returns the
        /// result as Base64. A blank or missing path gives an empty string, which UploadPicture
        /// treats as nothing to send.
        /// </summary>
        private string LoadImageIntoBase64(string picture, string[] planningGuids)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(picture) || !File.Exists(picture)) { return ""; }
                var content = picture.FileToByteArray();
                var encoded = _imageResizer.ResizeImage(content, 1000, 1000);
                return Convert.ToBase64String(encoded);
            }
            catch (Exception)
            {
                _appLog.LogEvent("Resize image failed", string.Join(", ", planningGuids));
                // If reading or resizing throws, the file is encoded with FileToBase64String
                // instead of using the resized bytes. An exception thrown there propagates to the
                // caller.
                return picture.FileToBase64String();
            }
        }
    }
}
