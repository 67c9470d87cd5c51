/*
 * Drives a time registration through start, pause, resume and stop, exposing its status, an active
 * flag and elapsed time as text; pausing returns a DateTime, while resuming may return null.
 */
using Infrastructure.Shared.Enums;
using System;

namespace StaffApp.Core.Helpers.Managers
{
    public interface ITimeRegistrationManager
    {
        string FormattedElapsedTime { get; }
        bool IsActive { get; set; }
        PlanningRegistrationStatus RegistrationStatus { get; }
        DateTime PauseRegistration();
        DateTime? ResumeRegistration();
        void StartRegistration();
        void StopRegistration();
        void Refresh();
    }
}
