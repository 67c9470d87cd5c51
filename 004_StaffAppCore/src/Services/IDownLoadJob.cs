/*
 * Contract for one typed download: Process yields a T and PostProcess takes one, CanExecute gates
 * the job, and the two failure hooks receive a Refit ApiException or a later exception and return
 * a bool.
 */
using Refit;
using System;
using System.Threading.Tasks;

namespace StaffApp.Core.Services
{
    public interface IDownLoadJob<T>
    {
        string Subject { get; }
        string Topic { get; }
        bool CanExecute { get; }
        Task PostProcess(T item);
        Task<T> Process();
        bool DownloadFailed(ApiException apiException);
        bool PostDownloadFailed(Exception postDownloadException);
    }
}
