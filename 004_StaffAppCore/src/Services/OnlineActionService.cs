/*
 * Performs user actions that need the server right away instead of going through the job queue.
 * Each method follows the same pattern. It first checks connectivity; if offline, it broadcasts
 * "NO_CONNECTION" and returns a neutral value. Otherwise it loads the stored app state for the
 * authentication token, maps the store model to a contract model where needed, calls the action
 * service and translates the reply. A Refit ApiException is logged as a warning and becomes the
 * same neutral value: false, null, an empty list or an unsuccessful response. The two HR listing
 * methods also catch every other exception. SendArrivalNotification is the only method that
 * reports its outcome through notification messages instead of a return value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Refit;
using Serilog;
using StaffApp.Core.Helpers;
using StaffApp.Core.Messaging;
using StaffApp.Core.Services.Contract;
using StaffApp.Core.Services.Mappers;
using StaffApp.Core.Store;
using HrRequest = StaffApp.Core.Store.HrRequest;
using OptionList = StaffApp.Core.Store.OptionList;
using CommercialQuestion = StaffApp.Core.Store.CommercialQuestion;
using Customer = StaffApp.Core.Store.Customer;
using ExtraTask = StaffApp.Core.Store.ExtraTask;
using InternalTask = StaffApp.Core.Store.InternalTask;
using HrDocument = StaffApp.Core.Store.HrDocument;
using Xamarin.Forms;

namespace StaffApp.Core.Services
{
    public class OnlineActionService : IOnlineActionService
    {
        private readonly IActionService _actionService;
        private readonly IStore<AppState> _appStateStore;

        public OnlineActionService(IStorageFactory storageFactory, IActionService actionService)
        {
            _actionService = actionService;
            _appStateStore = storageFactory.GetItemStore<AppState>();
        }

        /// <summary>
        /// Reports the outcome only through notifications: no connection, sent or failed. The
        /// caller gets no result back.
        /// </summary>
        public async Task SendArrivalNotification(string guid, double? distance)
        {
            if (!await ConnectionHelper.IsConnected())
            {
                MessagingCenter.Instance.Send(new SimpleNotificationMessage("NO_CONNECTION"), "Notifications");
                return;
            }

            try
            {
                var appState = await _appStateStore.Load();

                var arrivalNotification = new ArrivalNotification
                {
                    DistanceFromLocation = (int)(distance ?? 0.0),
                    PlanningGuid = guid
                };
                var result = await _actionService.SendArrivalNotification(appState.LastKnownLoginState.AuthenticationToken,
                    arrivalNotification);
                // Any non-blank reply counts as sent; an empty or whitespace reply counts as
                // failed.
                if (!string.IsNullOrWhiteSpace(result))
                {
                    MessagingCenter.Instance.Send(new SimpleNotificationMessage("SMS_SENT_SUCCESSFULLY"), "Notifications");
                }
                else
                {
                    MessagingCenter.Instance.Send(new SimpleNotificationMessage("SMS_SENT_FAILED"), "Notifications");
                }
                
            }
            catch (ApiException ex)
            {
                Log.Warning(ex, "SendArrivalNotification: Exception executing action");
                MessagingCenter.Instance.Send(new SimpleNotificationMessage("SMS_SENT_FAILED"), "Notifications");
            }
        }

        /// <summary>
        /// The returned response stays unsuccessful unless the server's response replaces it.
        /// </summary>
        public async Task<HrRequestDemandResponse> SaveHrRequest(HrRequest hrRequest)
        {
            var resultMessage = new HrRequestDemandResponse
            {
                Success =  false
            };

            if (!await ConnectionHelper.IsConnected())
            {
                MessagingCenter.Instance.Send(new SimpleNotificationMessage("NO_CONNECTION"), "Notifications");
                return resultMessage;
            }

            try
            {
                var appState = await _appStateStore.Load();
                // A request without an end date returns the unsuccessful response without calling
                // the server or sending any notification. The app state has already been loaded at
                // this point.
                if (!hrRequest.EndDate.HasValue)
                    return resultMessage;
                var hrRequestToDemand = NewHrRequestMapper.MapToContract(hrRequest);
                // The whole response object is replaced by the server's, so Success and its other
                // values come from the server.
                resultMessage = await _actionService.SaveHrRequest(appState.LastKnownLoginState.AuthenticationToken,
                    hrRequestToDemand);
            }
            catch (ApiException ex)
            {
                // The assignment above never completed, so this is still the initial response; it
                // is kept unsuccessful.
                resultMessage.Success = false;
                Log.Warning(ex, "SaveHrRequest: Exception executing action");
            }

            return resultMessage;
        }

        /// <summary>
        /// Returns true only when the server confirms with "OK". Offline, API errors and any other
        /// reply all return false.
        /// </summary>
        public async Task<bool> SendVariaMail(string subject, string message)
        {
            if (!await ConnectionHelper.IsConnected())
            {
                MessagingCenter.Instance.Send(new SimpleNotificationMessage("NO_CONNECTION"), "Notifications");
                return false;
            }

            try
            {
                var appState = await _appStateStore.Load();

                var hrVariaMail = new HrVariaMail
                {
                    Subject = subject,
                    Message = message
                };
                var result = await _actionService.SendHrVariaMail(appState.LastKnownLoginState.AuthenticationToken,
                    hrVariaMail);

                // Comparison ignores case but not whitespace: "ok" returns true, "OK " returns
                // false, and a null reply returns false.
                return string.Equals(result, "OK", StringComparison.OrdinalIgnoreCase);
            }
            catch (ApiException ex)
            {
                Log.Warning(ex, "SendVariaMail: Exception executing action");
            }

            return false;
        }

        /// <summary>
        /// Offline and API errors both return an empty list, so callers cannot tell a failure from
        /// a filter that matched nothing.
        /// </summary>
        public async Task<List<OptionList>> GetList(string type, string filter)
        {
            if (!await ConnectionHelper.IsConnected())
            {
                MessagingCenter.Instance.Send(new SimpleNotificationMessage("NO_CONNECTION"), "Notifications");
                return new List<OptionList>();
            }

            try
            {
                var appState = await _appStateStore.Load();

                var result = await _actionService.GetList(type, filter, appState.LastKnownLoginState.AuthenticationToken);

                // ToList runs the mapping here, inside the try. Only ApiException is caught, so
                // any other mapping error still reaches the caller.
                return OptionListMapper.MapToStore(result).ToList();

            }
            catch (ApiException ex)
            {
                Log.Warning(ex, "GetList: Exception executing action");
            }

            return new List<OptionList>();
        }

        /// <summary>
        /// Uses the same "OK" confirmation rule as SendVariaMail.
        /// </summary>
        public async Task<bool> SendCommercialQuestion(CommercialQuestion commercialQuestion)
        {
            if (!await ConnectionHelper.IsConnected())
            {
                MessagingCenter.Instance.Send(new SimpleNotificationMessage("NO_CONNECTION"), "Notifications");
                return false;
            }

            try
            {
                var appState = await _appStateStore.Load();
                var commercialQuestionMapped = CommercialQuestionMapper.MapToContract(commercialQuestion);
                var result = await _actionService.SendCommercialQuestion(appState.LastKnownLoginState.AuthenticationToken,
                    commercialQuestionMapped);

                return string.Equals(result, "OK", StringComparison.OrdinalIgnoreCase);
            }
            catch (ApiException ex)
            {
                Log.Warning(ex, "SendCommercialQuestion: Exception executing action");
            }

            return false;
        }

        /// <summary>
        /// Returns the server's reply as-is. Null is returned when offline or when the API call
        /// fails.
        /// </summary>
        public async Task<string> AddCustomer(Customer customer)
        {
            if (!await ConnectionHelper.IsConnected())
            {
                MessagingCenter.Instance.Send(new SimpleNotificationMessage("NO_CONNECTION"), "Notifications");
                return null;
            }

            try
            {
                var appState = await _appStateStore.Load();
                var customerMapped = CustomerMapper.MapToContract(customer);
                var result = await _actionService.AddCustomer(appState.LastKnownLoginState.AuthenticationToken,
                    customerMapped);

                return result;
            }
            catch (ApiException ex)
            {
                Log.Warning(ex, "AddCustomer: Exception executing action");
            }

            return null;
        }

        /// <summary>
        /// Success means only that the call finished without an ApiException; the call's reply, if
        /// any, is not examined.
        /// </summary>
        public async Task<bool> AddExtraTask(ExtraTask extraTask)
        {
            if (!await ConnectionHelper.IsConnected())
            {
                MessagingCenter.Instance.Send(new SimpleNotificationMessage("NO_CONNECTION"), "Notifications");
                return false;
            }

            try
            {
                var appState = await _appStateStore.Load();
                var extraTaskMapped = ExternalTaskMapper.MapToContract(extraTask);
                await _actionService.AddExtraTask(appState.LastKnownLoginState.AuthenticationToken,
                    extraTaskMapped);

                return true;
            }
            catch (ApiException ex)
            {
                Log.Warning(ex, "AddExtraTask: Exception executing action");
            }

            return false;

        }

        /// <summary>
        /// Follows the same rule as AddExtraTask: true once the call completes, false when offline
        /// or on an API error.
        /// </summary>
        public async Task<bool> AddInternalTask(InternalTask internalTask)
        {
            if (!await ConnectionHelper.IsConnected())
            {
                MessagingCenter.Instance.Send(new SimpleNotificationMessage("NO_CONNECTION"), "Notifications");
                return false;
            }

            try
            {
                var appState = await _appStateStore.Load();
                var internalTaskMapped = InternalTaskMapper.MapToContract(internalTask);
                await _actionService.AddInternalTask(appState.LastKnownLoginState.AuthenticationToken,
                    internalTaskMapped);

                return true;
            }
            catch (ApiException ex)
            {
                Log.Warning(ex, "AddInternalTask: Exception executing action");
            }

            return false;
        }

        /// <summary>
        /// The year is passed through unchanged; the result is mapped to store models.
        /// </summary>
        public async Task<List<HrRequest>> GetHrRequests(int year)
        {
            if (!await ConnectionHelper.IsConnected())
            {
                MessagingCenter.Instance.Send(new SimpleNotificationMessage("NO_CONNECTION"), "Notifications");
                return new List<HrRequest>();
            }

            try
            {
                var appState = await _appStateStore.Load();

                var result = await _actionService.GetHrRequests(year,
                    appState.LastKnownLoginState.AuthenticationToken);

                return HrRequestMapper.MapToStore(result).ToList();
            }
            catch (ApiException ex)
            {
                Log.Warning(ex, "GetHrRequests: Exception executing action");
            }
            catch(Exception ex)
            {
                Log.Warning(ex, "GetHrRequests: Exception executing action");
            }

            return new List<HrRequest>();
        }

        /// <summary>
        /// Uses the same catch-all handling as GetHrRequests, so every failure returns an empty
        /// list.
        /// </summary>
        public async Task<List<HrDocument>> GetHrDocuments()
        {
            if (!await ConnectionHelper.IsConnected())
            {
                MessagingCenter.Instance.Send(new SimpleNotificationMessage("NO_CONNECTION"), "Notifications");
                return new List<HrDocument>();
            }

            try
            {
                var appState = await _appStateStore.Load();

                var result = await _actionService.GetHrDocuments(appState.LastKnownLoginState.AuthenticationToken);

                return HrDocumentMapper.MapToStore(result).ToList();
            }
            catch (ApiException ex)
            {
                Log.Warning(ex, "GetHrDocuments: Exception executing action");
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "GetHrDocuments: Exception executing action");
            }

            return new List<HrDocument>();
        }
    }
}
