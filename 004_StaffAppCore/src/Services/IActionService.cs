/*
 * Declares, for Refit to implement, the gateway's Action calls: HR requests, documents and mails,
 * option lists, commercial questions, customers, and extra or internal tasks. Each method maps to
 * the route in its attribute, and the caller passes the Authorization header value as a plain
 * string. POST bodies are serialized as JSON. Every POST except SaveHrRequest returns the raw
 * response as a string, while SaveHrRequest returns a deserialized HrRequestDemandResponse. No
 * method returns ApiResponse, so Refit throws ApiException when a call gets a failed status.
 */
using Refit;
using StaffApp.Core.Services.Contract;
using System.Collections.Generic;
using System.Threading.Tasks;
using Infrastructure.Shared.Enums;

namespace StaffApp.Core.Services
{
    public interface IActionService
    {
        [Post("/Action/SendArrivalNotification")]
        Task<string> SendArrivalNotification([Header("Authorization")] string authorization,
            [Body(BodySerializationMethod.Json)] ArrivalNotification notification);

        [Post("/Action/SaveHrRequest")]
        Task<HrRequestDemandResponse> SaveHrRequest([Header("Authorization")] string authorization,
            [Body(BodySerializationMethod.Json)] NewHrRequest newHrRequest);

        [Post("/Action/SendHrVariaMail")]
        Task<string> SendHrVariaMail([Header("Authorization")] string authorization,
            [Body(BodySerializationMethod.Json)] HrVariaMail newHrRequest);

        /// <summary>
        /// Refit binds type and filter to the {type} and {filter} route segments by name and binds
        /// the header by its attribute, so authorization can come last here and in GetHrRequests.
        /// </summary>
        [Get("/Action/GetList/{type}/{filter}")]
        Task<List<OptionList>> GetList(string type, string filter, [Header("Authorization")] string authorization);

        [Post("/Action/SendCommercialQuestion")]
        Task<string> SendCommercialQuestion([Header("Authorization")] string authorization,
            [Body(BodySerializationMethod.Json)] CommercialQuestion commercialQuestion);

        [Post("/Action/AddCustomer")]
        Task<string> AddCustomer([Header("Authorization")] string authorization,
            [Body(BodySerializationMethod.Json)] Customer customer);

        [Post("/Action/AddExtraTask")]
        Task<string> AddExtraTask([Header("Authorization")] string authorization,
            [Body(BodySerializationMethod.Json)] ExtraTask extraTask);

        [Post("/Action/AddInternalTask")]
        Task<string> AddInternalTask([Header("Authorization")] string authorization,
            [Body(BodySerializationMethod.Json)] InternalTask extraTask);

        /// <summary>
        /// The nullable year fills the {year} route segment.
        /// </summary>
        [Get("/Action/GetHrRequests/{year}")]
        Task<List<HrRequest>> GetHrRequests(int? year, [Header("Authorization")] string authorization);

        [Get("/Action/GetHrDocuments")]
        Task<IEnumerable<HrDocument>> GetHrDocuments([Header("Authorization")] string authorization);     
    }
}
