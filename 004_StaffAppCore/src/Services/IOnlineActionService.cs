/*
 * Mirrors IActionService method by method but takes Store models and no key argument. The aliases
 * make HrRequest, OptionList, CommercialQuestion, Customer, ExtraTask, InternalTask and HrDocument
 * resolve to Store types.
 */
using StaffApp.Core.Services.Contract;
using StaffApp.Core.Store;
using HrRequest = StaffApp.Core.Store.HrRequest;
using OptionList = StaffApp.Core.Store.OptionList;
using CommercialQuestion = StaffApp.Core.Store.CommercialQuestion;
using Customer = StaffApp.Core.Store.Customer;
using ExtraTask = StaffApp.Core.Store.ExtraTask;
using InternalTask = StaffApp.Core.Store.InternalTask;
using HrDocument = StaffApp.Core.Store.HrDocument;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace StaffApp.Core.Services
{
    public interface IOnlineActionService
    {
        Task SendArrivalNotification(string guid, double? distance);
        Task<HrRequestDemandResponse> SaveHrRequest(HrRequest hrRequest);
        Task<bool> SendVariaMail(string subject, string message);
        Task<List<OptionList>> GetList(string type, string filter);
        Task<bool> SendCommercialQuestion(CommercialQuestion commercialQuestion);
        /// <summary>
        /// Returns a string, while the other two add methods return a bool.
        /// </summary>
        Task<string> AddCustomer(Customer customer);
        Task<bool> AddExtraTask(ExtraTask extraTask);
        Task<bool> AddInternalTask(InternalTask extraTask);
        /// <summary>
        /// year is a plain int here, while the Refit contract takes int?.
        /// </summary>
        Task<List<HrRequest>> GetHrRequests(int year);
        Task<List<HrDocument>> GetHrDocuments();
    }
}
