/*
 * Disposable scheduler with initialization and rebinding of event listeners, plus four job states
 * from created to finished or failed.
 */
using System;

namespace StaffApp.Core.Services
{
    public interface IJobSchedulerService : IDisposable
    {
        void Initialize();
        void RebindEventListeners();
    }

    public enum JobState
    {
        Created,
        InProgress,
        Finished,
        Failed
    }
}
