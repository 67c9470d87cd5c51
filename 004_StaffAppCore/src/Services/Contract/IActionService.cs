/*
 * Refit contract for online calls: arrival notifications, HR requests, varia mails and documents,
 * option lists, commercial questions, customers, and extra and internal tasks. Every method takes
 * the key as a string parameter and sends it in the x-api-key header, so each call needs that key
 * in hand. Routes are relative and are resolved against the base address the Refit client is built
 * with.
 */
using Refit;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace StaffApp.Core.Services.Contract
{
    public interface IActionService
    {
        [Post("/planning/notification")]
        Task<string> SendArrivalNotification([Header("x-api-key")] string authorization, [Body] ArrivalNotification notification);

        /// <summary>
        /// The only route here under /v2 and the only PUT; it returns a typed demand response
        /// rather than a raw string.
        /// </summary>
        [Put("/v2/hrrequest")]
        Task<HrRequestDemandResponse> SaveHrRequest([Header("x-api-key")] string authorization, [Body] NewHrRequest newHrRequest);

        [Post("/hrrequest/varia")]
        Task<string> SendHrVariaMail([Header("x-api-key")] string authorization, [Body] HrVariaMail newHrRequest);

        /// <summary>
        /// type has no attribute, so Refit sends it as a query parameter named type, while filter
        /// goes out as q.
        /// </summary>
        [Get("/optionlist")]
        Task<List<OptionList>> GetList(string type, [AliasAs("q")] string filter, [Header("x-api-key")] string authorization);

        [Post("/commercialquestion")]
        Task<string> SendCommercialQuestion([Header("x-api-key")] string authorization, [Body] CommercialQuestion commercialQuestion);

        [Post("/customer")]
        Task<string> AddCustomer([Header("x-api-key")] string authorization, [Body] Customer customer);

        [Post("/extratask")]
        Task<string> AddExtraTask([Header("x-api-key")] string authorization, [Body] ExtraTask extraTask);

        [Post("/internaltask")]
        Task<string> AddInternalTask([Header("x-api-key")] string authorization, [Body] InternalTask extraTask);

        /// <summary>
        /// year is sent as a query parameter and is nullable here, while
        /// IOnlineActionService.GetHrRequests takes a plain int.
        /// </summary>
        [Get("/hrrequest")]
        Task<List<HrRequest>> GetHrRequests([AliasAs("year")] int? year, [Header("x-api-key")] string authorization);
        
        [Get("/hrdocument")]
        Task<IEnumerable<HrDocument>> GetHrDocuments([Header("x-api-key")] string authorization);
    }
}
