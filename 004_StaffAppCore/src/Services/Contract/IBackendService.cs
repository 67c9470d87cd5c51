/*
 * Refit contract for the core backend: it downloads localizations, configuration, feedback items,
 * planning, products, labels, resources and VAT categories, authenticates credentials, and uploads
 * planning start, pause, resume, end and sync confirmation, photos, signatures and worked periods.
 * GetLocalizations and Authenticate are the only methods without an x-api-key header; every other
 * method needs the key passed in. The upload methods return Refit's ApiResponse<string>, which
 * wraps status and content, so callers read success from that wrapper rather than from a thrown
 * exception.
 */
using Refit;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace StaffApp.Core.Services.Contract
{
    public interface IBackendService
    {
        [Get("/localization")]
        Task<IEnumerable<Localization>> GetLocalizations();

        /// <summary>
        /// Credentials are sent form-url-encoded rather than as JSON, and the string result is the
        /// raw response body.
        /// </summary>
        [Post("/auth")]
        Task<string> Authenticate([Body(BodySerializationMethod.UrlEncoded)] Credentials credentials);

        [Get("/configuration")]
        Task<Configuration> GetConfiguration([Header("x-api-key")] string authorization);

        [Get("/globalConfiguration")]
        Task<IEnumerable<GlobalConfiguration>> GetGlobalConfiguration([Header("x-api-key")] string authorization);

        [Get("/additionalplanninginfo")]
        Task<IEnumerable<FeedbackItem>> GetFeedbackItems([Header("x-api-key")] string authorization);

        [Get("/planning")]
        Task<IEnumerable<Planning>> GetPlanning([Header("x-api-key")] string authorization);

        [Get("/product")]
        Task<IEnumerable<Product>> GetProducts([Header("x-api-key")] string authorization);

        [Get("/productlabel")]
        Task<IEnumerable<ProductLabel>> GetProductLabels([Header("x-api-key")] string authorization);

        [Get("/resource")]
        Task<IEnumerable<Resource>> GetResources([Header("x-api-key")] string authorization);

        [Get("/vatcategory")]
        Task<IEnumerable<VatCategory>> GetVatCategories([Header("x-api-key")] string authorization);

        [Post("/planning/startplanning")]
        Task<ApiResponse<string>> UploadStartPlanning([Header("x-api-key")] string authorization, [Body] StartTimeRegistration startPlanningsItemRegistration);

        /// <summary>
        /// Pause and resume send the same PauseResumeTimeRegistration body type; only the route
        /// differs.
        /// </summary>
        [Post("/planning/pauseplanning")]
        Task<ApiResponse<string>> UploadPausePlanning([Header("x-api-key")] string authorization, [Body] PauseResumeTimeRegistration pauseResumeTimeRegistration);

        [Post("/planning/resumeplanning")]
        Task<ApiResponse<string>> UploadResumePlanning([Header("x-api-key")] string authorization, [Body] PauseResumeTimeRegistration pauseResumeTimeRegistration);

        [Post("/planning/endplanning")]
        Task<ApiResponse<string>> UploadEndPlanning([Header("x-api-key")] string authorization, [Body] EndTimeRegistration stopPlanningsItemRegistration);

        [Post("/planning/confirmplanningsynchronized")]
        Task<ApiResponse<string>> UploadConfirmPlanningSynchronized([Header("x-api-key")] string authorization, [Body] ConfirmPlanningSynchronizedRegistration startPlanningsItemRegistration);

        /// <summary>
        /// Photo and signature uploads both send FeedbackItemRegistration; only the route tells
        /// them apart.
        /// </summary>
        [Post("/planning/photo")]
        Task<ApiResponse<string>> UploadFeedbackPhoto([Header("x-api-key")] string authorization, [Body] FeedbackItemRegistration feedbackItemRegistration);

        [Post("/planning/signature")]
        Task<ApiResponse<string>> UploadSignature([Header("x-api-key")] string authorization, [Body] FeedbackItemRegistration feedbackItemRegistration);

        /// <summary>
        /// Worked periods go to /workedperiod, outside the /planning routes used by the other
        /// uploads.
        /// </summary>
        [Post("/workedperiod")]
        Task<ApiResponse<string>> UploadDayRegistration([Header("x-api-key")] string authorization, [Body] DayRegistration dayRegistration);
    }
}
