/*
 * Maps a job name string to a process object that wraps a newly built job for that name. Download
 * jobs are wrapped in DownLoadProcess, typed by the data they handle, and upload jobs are wrapped
 * in UploadProcess, which also receives the arguments string. Every job gets the backend service,
 * the storage factory and the topic. The log goes only to the planning download and the two upload
 * jobs, and the image resizer only to the execution upload job. Callers must handle null, which
 * comes back for "ApplicationStartedSync" and for any name not listed.
 */
using System.Collections.Generic;
using StaffApp.Core.DeviceSpecific;
using StaffApp.Core.Helpers;
using StaffApp.Core.Services.Contract;
using StaffApp.Core.Services.Jobs;
using StaffApp.Core.Store;
using GlobalConfiguration = StaffApp.Core.Store.GlobalConfiguration;
using FeedbackItem = StaffApp.Core.Store.FeedbackItem;
using Planning = StaffApp.Core.Store.Planning;
using Product = StaffApp.Core.Store.Product;
using ProductLabel = StaffApp.Core.Store.ProductLabel;
using Resource = StaffApp.Core.Store.Resource;
using VatCategory = StaffApp.Core.Store.VatCategory;
using DayRegistration = StaffApp.Core.Store.DayRegistration;

namespace StaffApp.Core.Services
{
    public class JobProcessFactory : IJobProcessFactory
    {
        private readonly IStorageFactory _storageFactory;
        private readonly IBackendService _backendService;
        private readonly IAppLog _appLog;
        private readonly IImageResizer _imageResizer;

        public JobProcessFactory(IStorageFactory storageFactory, IBackendService backendService, IImageResizer imageResizer, IAppLog appLog)
        {
            _storageFactory = storageFactory;
            _backendService = backendService;
            _appLog = appLog;
            _imageResizer = imageResizer;
        }

        /// <summary>
        /// The switch matches exact, case-sensitive strings, so a name that differs only in case
        /// falls to the default and yields null. The registration passed into every process is the
        /// JobRegistration whose InProgress, Finished and Failed methods update the stored job
        /// entry. The download cases never use arguments.
        /// </summary>
        public IJobProcess GetJobProcess(string job, string arguments, string topic,
            JobRegistration registration)
        {
            switch (job)
            {
                // Both this case and an unknown name return null, so the caller cannot tell a
                // known job with no process from an unrecognised name.
                case "ApplicationStartedSync":
                    return null;
                case "ConfigurationDownload":
                    return new DownLoadProcess<ConfigurationRules>(
                        new DownloadConfigurationJob(_backendService, _storageFactory,
                            topic), registration);
                case "GlobalConfigurationDownload":
                    return new DownLoadProcess<List<GlobalConfiguration>>(
                        new DownloadGlobalConfigurationJob(_backendService, _storageFactory,
                            topic), registration);
                case "FeedbackItemsDownload":
                    return new DownLoadProcess<List<FeedbackItem>>(
                        new DownloadFeedbackItemsJob(_backendService, _storageFactory,
                            topic), registration);
                // This is the only download job that is also given the application log.
                case "PlanningDownload":
                    return new DownLoadProcess<List<Planning>>(
                        new DownloadPlanningsJob(_backendService, _storageFactory,
                            topic, _appLog), registration);
                case "ProductsDownload":
                    return new DownLoadProcess<List<Product>>(
                        new DownloadProductsJob(_backendService, _storageFactory, topic),
                        registration);
                case "ProductLabelsDownload":
                    return new DownLoadProcess<List<ProductLabel>>(
                        new DownloadProductLabelsJob(_backendService, _storageFactory, topic),
                        registration);
                case "ProfilePictureDownload":
                    return new DownLoadProcess<string>(
                        new DownloadProfilePictureJob(_backendService, _storageFactory, topic),
                        registration);
                case "ResourcesDownload":
                    return new DownLoadProcess<List<Resource>>(
                        new DownloadResourcesJob(_backendService, _storageFactory, topic),
                        registration);
                case "VATCategoriesDownload":
                    return new DownLoadProcess<List<VatCategory>>(
                        new DownloadVatCategoriesJob(_backendService, _storageFactory, topic),
                        registration);
                // For ExecutionUpload, JobProcessingService.CreateMissingUploadJobs queues the job
                // with the registration's planning GUIDs joined by ';' as its arguments, and that
                // string arrives here unchanged.
                case "ExecutionUpload":
                    return new UploadProcess<ExecutionRegistration>(new UploadRegistrationJob(_backendService, _storageFactory, _appLog, _imageResizer,
                        topic), arguments, registration);
                case "DayRegistrationUpload":
                    return new UploadProcess<List<DayRegistration>>(new UploadDayRegistrationJob(_backendService, _storageFactory, _appLog, topic),
                        arguments, registration);
                default:
                    return null;
            }
        }
    }
}
