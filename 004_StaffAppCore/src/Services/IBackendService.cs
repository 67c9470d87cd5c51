/*
 * Declares, for Refit to implement, the gateway calls for localizations, sign-in, configuration,
 * reference data and planning uploads. GetLocalizations and Authenticate send no Authorization
 * header, while every other call takes the header value as its first parameter. The reads return
 * deserialized objects, and Refit throws ApiException on a failed status. Each upload returns
 * ApiResponse<string> instead, so the caller must check its status code and content, because a
 * failure does not surface as an exception.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Refit;
using StaffApp.Core.Services.Contract;

namespace StaffApp.Core.Services
{
    public interface IBackendService
    {
        [Get("/beconfiguration/localizations")]
        Task<IEnumerable<Localization>> GetLocalizations();

        /// <summary>
        /// Posts the credentials as JSON and returns the response body as a plain string rather
        /// than a parsed object.
        /// </summary>
        [Post("/authentication")]
        Task<string> Authenticate([Body(BodySerializationMethod.Json)] Credentials credentials);

        [Get("/Beconfiguration")]
        Task<Configuration> GetConfiguration([Header("Authorization")] string authorization);

        [Get("/Beconfiguration/global")]
        Task<IEnumerable<GlobalConfiguration>> GetGlobalConfiguration([Header("Authorization")] string authorization);

        [Get("/Contract/GetFeedbackItems")]
        Task<IEnumerable<FeedbackItem>> GetFeedbackItems([Header("Authorization")] string authorization);

        /// <summary>
        /// The C# name differs from the route's GetPlanningsForResource, so search by route when
        /// tracing this call on the server.
        /// </summary>
        [Get("/Contract/GetPlanningsForResource")]
        Task<IEnumerable<Planning>> GetPlanning([Header("Authorization")] string authorization);

        [Get("/Contract/GetProducts")]
        Task<IEnumerable<Product>> GetProducts([Header("Authorization")] string authorization);

        [Get("/Contract/GetProductLabels")]
        Task<IEnumerable<ProductLabel>> GetProductLabels([Header("Authorization")] string authorization);

        [Get("/Contract/GetResources")]
        Task<IEnumerable<Resource>> GetResources([Header("Authorization")] string authorization);

        [Get("/Invoicing/getvatcategories")]
        Task<IEnumerable<VatCategory>> GetVatCategories([Header("Authorization")]string authorization);

        /// <summary>
        /// Sends the start time, optional coordinates, any location-check problem and the feedback
        /// answers together in one StartTimeRegistration.
        /// </summary>
        [Post("/PlannedTask/PlanningDevice/StartPlanning")]
        Task<ApiResponse<string>> UploadStartPlanning([Header("Authorization")] string authorization,
            [Body(BodySerializationMethod.Json)] StartTimeRegistration startPlanningsItemRegistration);

        /// <summary>
        /// Pause and resume share the PauseResumeTimeRegistration body and differ only by route, so
        /// calling the wrong method records the opposite event.
        /// </summary>
        [Post("/PlannedTask/PlanningDevice/PausePlanning")]
        Task<ApiResponse<string>> UploadPausePlanning([Header("Authorization")] string authorization,
            [Body(BodySerializationMethod.Json)] PauseResumeTimeRegistration pauseResumeTimeRegistration);

        [Post("/PlannedTask/PlanningDevice/ResumePlanning")]
        Task<ApiResponse<string>> UploadResumePlanning([Header("Authorization")] string authorization,
            [Body(BodySerializationMethod.Json)] PauseResumeTimeRegistration pauseResumeTimeRegistration);

        /// <summary>
        /// Carries the full work summary: start, end and pause total, prepayment, feedback answers,
        /// per-resource times and invoice lines.
        /// </summary>
        [Post("/PlannedTask/PlanningDevice/EndPlanning")]
        Task<ApiResponse<string>> UploadEndPlanning([Header("Authorization")] string authorization,
            [Body(BodySerializationMethod.Json)] EndTimeRegistration stopPlanningsItemRegistration);

        /// <summary>
        /// Its body adds nothing to Registration, so it carries only Version and PlanningGuids.
        /// </summary>
        [Post("/PlannedTask/PlanningDevice/ConfirmPlanningSynchronized")]
        Task<ApiResponse<string>> UploadConfirmPlanningSynchronized(
            [Header("Authorization")] string authorization,
            [Body(BodySerializationMethod.Json)] ConfirmPlanningSynchronizedRegistration startPlanningsItemRegistration);

        /// <summary>
        /// Photo and signature uploads both send a FeedbackItemRegistration and differ only by
        /// route, so the server tells them apart by the endpoint called.
        /// </summary>
        [Post("/PlannedTask/PlanningDevice/UploadFeedbackPhoto")]
        Task<ApiResponse<string>> UploadFeedbackPhoto(
            [Header("Authorization")] string authorization,
            [Body(BodySerializationMethod.Json)] FeedbackItemRegistration feedbackItemRegistration);

        [Post("/PlannedTask/PlanningDevice/UploadSignature")]
        Task<ApiResponse<string>> UploadSignature([Header("Authorization")] string authorization,
            [Body(BodySerializationMethod.Json)] FeedbackItemRegistration feedbackItemRegistration);

        /// <summary>
        /// Posts a DayRegistration as JSON to the Registration controller rather than to the
        /// planning-device routes.
        /// </summary>
        [Post("/Registration/UploadDayRegistration")]
        Task<ApiResponse<string>> UploadDayRegistration([Header("Authorization")] string authorization,
            [Body(BodySerializationMethod.Json)] DayRegistration dayRegistration);
    }
}
