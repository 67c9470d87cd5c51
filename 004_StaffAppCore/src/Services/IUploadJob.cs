/*
 * Upload counterpart of IDownLoadJob: Process takes an argument string, there is no CanExecute
 * gate, and both failure hooks return a bool.
 */
using Refit;
using System;
using System.Threading.Tasks;

namespace StaffApp.Core.Services
{
    public interface IUploadJob<T>
    {
        string Subject { get; }
        string Topic { get; }
        Task PostProcess(T item);
        Task<T> Process(string arguments);
        bool UploadFailed(ApiException apiException);
        bool PostUploadFailed(Exception postDownloadException);
    }
}
