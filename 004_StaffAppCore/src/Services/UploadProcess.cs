/*
 * Runs one upload job through its whole lifecycle. It marks the registration in progress and
 * announces InProgress on the job's topic. It then calls Process with the stored arguments, passes
 * the result to PostProcess, announces Finished and marks the registration finished. The job
 * decides through UploadFailed and PostUploadFailed whether an error aborts the run; when either
 * returns false, the error is swallowed and the run continues. An exception that escapes produces
 * a Faulted message, a failed registration and a false result; a completed run returns true.
 */
using System;
using System.Threading.Tasks;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Version;
using Serilog;
using StaffApp.Core.Messaging;
using Xamarin.Forms;

namespace StaffApp.Core.Services
{
    public class UploadProcess<T> : IJobProcess
    {
        private readonly IUploadJob<T> _job;
        private readonly string _arguments;
        private readonly JobRegistration _registration;

        public UploadProcess(IUploadJob<T> job, string arguments, JobRegistration registration)
        {
            _job = job;
            _arguments = arguments;
            _registration = registration;
        }

        public async Task<bool> Execute()
        {
            try
            {
                Log.Verbose("Upload Process: Starting {Job}", typeof(T).GetReadableTypeName());

                // The registration is marked in progress before any message goes out, so the
                // stored state changes before listeners are told.
                await _registration.InProgress();
                var message = new SynchronizationMessage { State = SynchronizationState.InProgress, Subject = _job.Subject };
                MessagingCenter.Instance.Send(message, _job.Topic);

                // If Process throws a tolerated ApiException, this stays default(T), so
                // PostProcess then receives null for reference types.
                T download = default(T);
                try
                {
                    Log.Verbose("Upload Process: processing {Job}", typeof(T).GetReadableTypeName());
                    download = await _job.Process(_arguments);
                    Log.Verbose("Upload Process: processed {Job}", typeof(T).GetReadableTypeName());
                }
                catch (Refit.ApiException ex)
                {
                    Log.Error(ex, "Upload Process: handling processing exception in {Job}: {ApiException}", typeof(T).GetReadableTypeName(), ex);
                    if (_job.UploadFailed(ex))
                        throw;
                }

                // Any exception from PostProcess is offered to PostUploadFailed. Returning false
                // still lets the run be reported as Finished.
                try
                {
                    Log.Verbose("Upload Process: post-processing {Job}", typeof(T).GetReadableTypeName());
                    await _job.PostProcess(download);
                    Log.Verbose("Upload Process: post-processed {Job}", typeof(T).GetReadableTypeName());
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Upload Process: handling processing exception in {Job}: {Exception}", typeof(T).GetReadableTypeName(), ex);
                    if (_job.PostUploadFailed(ex))
                        throw;
                }


                // The Finished message is sent before the registration is updated, which is the
                // reverse of the order used at the start.
                message = new SynchronizationMessage { State = SynchronizationState.Finished, Subject = _job.Subject };
                MessagingCenter.Instance.Send(message, _job.Topic);
                await _registration.Finished();

                Log.Verbose("Upload Process: Finished {Job}", typeof(T).GetReadableTypeName());

                return true;

            }
            catch (Exception ex)
            {
                Log.Error(ex, "Upload Process: {Job} failed to finish correctly", typeof(T).GetReadableTypeName());
                var message = new SynchronizationMessage { State = SynchronizationState.Faulted, Subject = _job.Subject, Exception = ex };
                MessagingCenter.Instance.Send(message, _job.Topic);
                await _registration.Failed(ex);
            }

            return false;
        }
    }
}
