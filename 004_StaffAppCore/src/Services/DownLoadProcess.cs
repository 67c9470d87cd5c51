/*
 * Wraps one download job in a fixed lifecycle. It marks the registration in progress, publishes
 * synchronization messages on the job's topic, runs the job's Process and then PostProcess, and
 * finally marks the registration finished or failed. Through DownloadFailed and
 * PostDownloadFailed, the job itself decides whether an exception aborts the run or is tolerated.
 * Execute returns true only when both phases complete without an aborting exception.
 */
using System;
using System.Threading.Tasks;
using Infrastructure.Shared.Extensions;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Refit;
using Serilog;
using StaffApp.Core.Helpers;
using StaffApp.Core.Messaging;
using Xamarin.Forms;

namespace StaffApp.Core.Services
{
    public class DownLoadProcess<T> : IJobProcess
    {
        private readonly IDownLoadJob<T> _job;
        private readonly JobRegistration _registration;

        public DownLoadProcess(IDownLoadJob<T> job, JobRegistration registration)
        {
            _job = job;
            _registration = registration;
        }

        public async Task<bool> Execute()
        {
            try
            {
                Log.Verbose("Download Process: Starting {Job}", typeof(T).GetReadableTypeName());
                await _registration.InProgress();

                var message = new SynchronizationMessage {State = SynchronizationState.InProgress, Subject = _job.Subject};
                MessagingCenter.Instance.Send(message, _job.Topic);

                // This stays at default(T), which is null for reference types, if Process throws a
                // tolerated ApiException, and PostProcess then receives that default.
                T download = default(T);
                try
                {
                    Log.Verbose("Download Process: processing {Job}", typeof(T).GetReadableTypeName());
                    // When the job cannot execute, the registration is failed and false is
                    // returned without sending a Faulted or Finished message.
                    if (_job.CanExecute)
                    {
                        download = await _job.Process();
                    }
                    else
                    {
                        Log.Verbose("Download not Processed not logged in: processed {Job}", typeof(T).GetReadableTypeName());
                        await _registration.Failed(new Exception("Not authorized"));
                        return false;
                    }

                    Log.Verbose("Download Process: processed {Job}", typeof(T).GetReadableTypeName());
                }
                catch (ApiException apiException)
                {
                    Log.Error(apiException, "Download Process: handling processing exception in {Job}: {ApiException}", typeof(T).GetReadableTypeName(), apiException);
                    // A true result rethrows to the outer catch, and false carries on to
                    // post-processing. Exceptions other than ApiException bypass this catch and go
                    // straight to the outer one.
                    if (_job.DownloadFailed(apiException))
                        throw;
                }

                try
                {
                    Log.Verbose("Download Process: post-processing {Job}", typeof(T).GetReadableTypeName());
                    await _job.PostProcess(download);
                    Log.Verbose("Download Process: post-processed {Job}", typeof(T).GetReadableTypeName());
                }
                catch (Exception e)
                {
                    Log.Error(e, "Download Process: handling processing exception in {Job}: {Exception}", typeof(T).GetReadableTypeName(), e);
                    // This follows the same contract as DownloadFailed: true aborts the run, and
                    // false lets it finish as successful.
                    if (_job.PostDownloadFailed(e))
                        throw;
                }

                message = new SynchronizationMessage {State = SynchronizationState.Finished, Subject = _job.Subject};
                MessagingCenter.Instance.Send(message, _job.Topic);
                await _registration.Finished();

                Log.Verbose("Download Process: Finished {Job}", typeof(T).GetReadableTypeName());

                return true;
            }
            catch (Exception e)
            {
                Log.Error(e, "Download Process: {Job} failed to finish correctly", typeof(T).GetReadableTypeName());
                // Faulted is published with the exception before the registration is failed, so
                // listeners get the message even if Failed itself throws.
                var message = new SynchronizationMessage {State = SynchronizationState.Faulted, Subject = _job.Subject, Exception = e};
                MessagingCenter.Instance.Send(message, _job.Topic);
                await _registration.Failed(e);
            }

            return false;
        }
    }
}
