/*
 * State a time-registration owner exposes: nullable work start, end and pause-start times, a
 * non-nullable total pause TimeSpan, and localized strings.
 */
using Infrastructure.Shared.Extensions;
using System;

namespace StaffApp.Core.Helpers.Managers
{
    public interface IMustRegisterTime
    {
        DateTime? WorkStartTime { get; set; }
        DateTime? WorkEndTime { get; set; }
        DateTime? WorkPauseStartTime { get; set; }
        TimeSpan WorkPauseTotalTime { get; set; }
        DefaultValueDictionary<string, string> Localizations { get; }
    }
}
