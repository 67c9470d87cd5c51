/*
 * Presents one resource's registered work times as editable times of day and keeps a formatted
 * worked-time total. The constructor resolves start, end and pause from the resource registration,
 * falls back to the execution registration and then to the current time, and computes WorkedTime
 * once. The setters only store and notify; the total is recomputed when TimeChangedCommand runs
 * UpdateWorkedTime, which also clamps inconsistent inputs.
 */
using System;
using System.Windows.Input;
using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Extensions;
using StaffApp.Core.Store;
using Xamarin.Forms;

namespace StaffApp.Core.Models
{
    public class AssignedResourceItem : NotifyPropertyChangedBase
    {
        public AssignedResourceItem(ResourceExecutionRegistration resourceRegistration, ExecutionRegistration executionRegistration)
        {
            ResourceRegistration = resourceRegistration;
            TimeChangedCommand = new Command(UpdateWorkedTime);
            // Only the time of day is kept, so any date part is dropped; start falls back to the
            // execution start and end to the execution stop.
            WorkStartTimeTime = (ResourceRegistration.WorkStartTime ?? executionRegistration?.StartExecution?.WorkStartTime ?? DateTime.Now).TimeOfDay;
            WorkEndTimeTime = (ResourceRegistration.WorkEndTime ?? executionRegistration?.StopExecution?.WorkEndTime ?? DateTime.Now).TimeOfDay;
            // A null executionRegistration is tolerated here as well; with no pause total on
            // either registration, no pause is assumed.
            WorkPauseTotalTime = ResourceRegistration.WorkPauseTotalTime ?? executionRegistration?.WorkPauseTotalTime ?? TimeSpan.Zero;

            UpdateWorkedTime();
        }

        public ResourceExecutionRegistration ResourceRegistration { get; }

        public string ReferenceGuid => ResourceRegistration.ResourceGuid;

        public string Name => ResourceRegistration.Name;

        private TimeSpan _workStartTimeTime;
        public TimeSpan WorkStartTimeTime
        {
            get => _workStartTimeTime;
            set
            {
                if (TimeSpan.Equals(_workStartTimeTime, value)) return;
                _workStartTimeTime = value;
                OnPropertyChanged(nameof(WorkStartTimeTime));
            }
        }

        private TimeSpan _workEndTimeTime;
        public TimeSpan WorkEndTimeTime
        {
            get => _workEndTimeTime;
            set
            {
                if (TimeSpan.Equals(_workEndTimeTime, value)) return;
                _workEndTimeTime = value;
                OnPropertyChanged(nameof(WorkEndTimeTime));
            }
        }
         
        private TimeSpan _workPauseTotalTime;
        public TimeSpan WorkPauseTotalTime
        {
            get => _workPauseTotalTime;
            set
            {
                if (TimeSpan.Equals(_workPauseTotalTime, value)) return;
                _workPauseTotalTime = value;
                OnPropertyChanged(nameof(WorkPauseTotalTime));
            }
        }

        private string _workedTime;
        public string WorkedTime
        {
            get => _workedTime;
            set
            {
                if (string.Equals(_workedTime, value, StringComparison.Ordinal)) return;
                _workedTime = value;
                OnPropertyChanged(nameof(WorkedTime));
            }
        }

        public ICommand TimeChangedCommand { get;  }

        public string ImageSource
        {
            get
            {
                // Resource types not listed here fall back to the material image.
                switch (ResourceRegistration.Type)
                {
                    case ResourceTypeEnum.Vehicle:
                        return "vehicle.png";
                    case ResourceTypeEnum.Material:
                        return "material.png";
                    case ResourceTypeEnum.Employee:
                        return "employee.png";
                    default:
                        return "material.png";
                }
            }
        }

        /// <summary>
        /// Clamps before computing so the total is never negative: start is pulled down to end,
        /// then the pause is cut to the remaining span. Example: 08:00 to 17:00 with a 01:00 pause
        /// gives "08:00". With start 18:00 and end 17:00, start becomes 17:00 and the pause zero,
        /// giving "00:00". Clamped values go through the setters, so bound fields show them.
        /// </summary>
        private void UpdateWorkedTime()
        {
            if (WorkStartTimeTime > WorkEndTimeTime)
            {
                WorkStartTimeTime = WorkEndTimeTime;
            }
            if ((WorkEndTimeTime - WorkStartTimeTime) < WorkPauseTotalTime)
            {
                WorkPauseTotalTime = WorkEndTimeTime - WorkStartTimeTime;
            }

            var total = (WorkEndTimeTime - WorkStartTimeTime - WorkPauseTotalTime);
            // hh shows only the hours component, which is enough because the span between two
            // times of day stays under 24 hours.
            WorkedTime = total.ToString(@"hh\:mm");
        }
    }
}
