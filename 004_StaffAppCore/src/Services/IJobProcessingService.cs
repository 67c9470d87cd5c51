/*
 * Job housekeeping: three cleanup passes, plus two passes that create missing upload and download
 * jobs and report a bool.
 */
using System.Threading.Tasks;

namespace StaffApp.Core.Services
{
    public interface IJobProcessingService
    {
        Task CleanupOldJobs();
        Task CleanupDoubleExecutions();
        Task CleanupRegistrations();
        Task<bool> CreateMissingUploadJobs();
        Task<bool> CreateMissingPeriodicDownloadJobs();
    }
}
