using StaffApp.Core.Services;
using System;

namespace StaffApp.Core.Store
{
    public class JobDetail : ICloneable
    {
        public Guid Id { get; set; }
        public JobState State { get; set; }
        public DateTime? ScheduledAfter { get; set; }
        public DateTime LastUpdate { get; set; }
        // In memory only: an ApiException can't be written, and the job file kept the state before it.
        [Newtonsoft.Json.JsonIgnore]
        public Exception Exception { get; set; }
        public string Name { get; set; }
        public string Topic { get; set; }
        public string Arguments { get; set; }
        public bool IsManagedByScheduler { get; set; }

        /// <summary>
        /// Shallow copy: Exception is shared by reference with the source; every other member is a
        /// value or a string.
        /// </summary>
        public object Clone()
        {
            return new JobDetail()
            {
                Exception = this.Exception,
                Id = this.Id,
                State = this.State,
                LastUpdate = this.LastUpdate,
                Name = this.Name,
                Arguments = this.Arguments,
                IsManagedByScheduler = this.IsManagedByScheduler,
                Topic = this.Topic,
                ScheduledAfter = this.ScheduledAfter
            };
        }

        /// <summary>
        /// Only Created and InProgress count as unfinished; any other JobState value counts as
        /// finished.
        /// </summary>
        public bool IsFinished()
        {
            switch (State)
            {
                case JobState.Created:
                case JobState.InProgress:
                    return false;
                case JobState.Finished:
                case JobState.Failed:
                    return true;
                default:
                    return true;
            }
        }
    }
}
