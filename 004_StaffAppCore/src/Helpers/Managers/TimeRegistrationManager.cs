/*
 * Tracks one planning item's work registration for display. It keeps the elapsed work time, the
 * current pause duration and a status in step with the start, end and pause times held on the
 * IMustRegisterTime parent. The parent owns that state: Start, Pause, Resume and Stop change it,
 * and Resume and Stop fold a finished pause into WorkPauseTotalTime. Refresh and a one-second
 * timer recompute the displayed values, and every property notifies only when its value really
 * changes.
 */
using System;
using System.Threading;
using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Extensions;

namespace StaffApp.Core.Helpers.Managers
{
    public class TimeRegistrationManager : NotifyPropertyChangedBase, ITimeRegistrationManager
    {
        /// <summary>
        /// Timer period in milliseconds, so the displayed times tick once a second.
        /// </summary>
        private const int _refreshDelay = 1000;
        private readonly IMustRegisterTime _parent;
        private readonly Timer _timer;
        private string _pauseNotification = default!;

        private string _formattedElapsedTime = default!;

        private bool _isInPause;

        private PlanningRegistrationStatus _registrationStatus = default!;

        private bool _isActive;

        public TimeRegistrationManager(IMustRegisterTime parent)
        {
            _parent = parent;
            // A due time and period of -1 create the timer stopped. It runs only after IsActive
            // turns true or Start or Pause is called.
            _timer = new Timer(ClockTick, null, -1, -1);
            IsInPause = _parent.WorkPauseStartTime.HasValue;
            FormattedElapsedTime = FormatElapsedTime();
            PauseNotification = FormatPauseNotification();
            RegistrationStatus = UpdateRegistrationStatus();
        }

        public string PauseNotification
        {
            get => _pauseNotification; set
            {
                if (string.Equals(_pauseNotification, value, StringComparison.Ordinal))
                {
                    return;
                }
                _pauseNotification = value; OnPropertyChanged(nameof(PauseNotification));
            }
        }

        public string FormattedElapsedTime
        {
            get => _formattedElapsedTime; set
            {
                if (string.Equals(_formattedElapsedTime, value, StringComparison.Ordinal))
                {
                    return;
                }
                _formattedElapsedTime = value; OnPropertyChanged(nameof(FormattedElapsedTime));
            }
        }

        public bool IsInPause
        {
            get => _isInPause; set
            {
                if (_isInPause == value)
                {
                    return;
                }
                _isInPause = value; OnPropertyChanged(nameof(IsInPause));
            }
        }

        public PlanningRegistrationStatus RegistrationStatus
        {
            get => _registrationStatus; set
            {
                if (_registrationStatus == value)
                {
                    return;
                }
                _registrationStatus = value; OnPropertyChanged(nameof(RegistrationStatus));
            }
        }

        public bool IsActive
        {
            get => _isActive; set
            {
                if (_isActive == value)
                {
                    return;
                }
                // OnIsActiveChanged runs before the notification, so listeners already see
                // refreshed values and the timer in its new state.
                _isActive = value; OnIsActiveChanged(); OnPropertyChanged(nameof(IsActive));
            }
        }

        public void OnIsActiveChanged()
        {
            Refresh();
            if (IsActive)
            {
                _timer.Change(0, _refreshDelay);
            }
            else
            {
                _timer.Change(-1, -1);
            }
        }

        /// <summary>
        /// WorkStartTime is not set here. The status becomes Progress only if the parent already
        /// has a start time and no end time.
        /// </summary>
        public void StartRegistration()
        {
            _parent.WorkPauseStartTime = null;
            IsInPause = false;
            _timer.Change(0, _refreshDelay);
            RegistrationStatus = UpdateRegistrationStatus();
        }

        public DateTime? ResumeRegistration()
        {
            // Only an open pause is closed; otherwise nothing changes and null is returned. The
            // timer keeps running, so later ticks show the elapsed time again.
            if (IsInPause)
            {
                var resumeDate = DateTime.Now;
                // The ?? applies to the whole difference, so a missing pause start adds zero. For
                // example, pausing at 10:00 and resuming at 10:15 adds 15 minutes to the total.
                var totalPauseTime = resumeDate - _parent.WorkPauseStartTime ?? TimeSpan.Zero;
                _parent.WorkPauseTotalTime += totalPauseTime;
                _parent.WorkPauseStartTime = null;

                IsInPause = false;
                RegistrationStatus = UpdateRegistrationStatus();

                return resumeDate;
            }

            return null;
        }

        public void StopRegistration()
        {
            // The status is computed before any pause is closed, from whatever WorkEndTime the
            // parent holds at this moment.
            RegistrationStatus = UpdateRegistrationStatus();

            if (IsInPause)
            {
                // An open pause with no end time is left unchanged.
                if (_parent.WorkEndTime == null)
                {
                    return;
                }

                // The open pause counts only up to WorkEndTime and is then added to the total.
                var totalPauseTime = _parent.WorkEndTime.Value - _parent.WorkPauseStartTime ?? TimeSpan.Zero;
                _parent.WorkPauseTotalTime += totalPauseTime;
                _parent.WorkPauseStartTime = null;
                IsInPause = false;
                _timer.Change(-1, -1);
            }
        }

        public void Refresh()
        {
            RegistrationStatus = UpdateRegistrationStatus();
            FormattedElapsedTime = FormatElapsedTime();
            PauseNotification = FormatPauseNotification();
            IsInPause = _parent.WorkPauseStartTime.HasValue;
        }

        public DateTime PauseRegistration()
        {
            var pauseDate = DateTime.Now;
            _parent.WorkPauseStartTime = pauseDate;
            IsInPause = true;
            _timer.Change(0, _refreshDelay);
            RegistrationStatus = UpdateRegistrationStatus();
            return pauseDate;
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the property change events raised here come from
        /// outside the UI thread. During a pause it updates the pause text; otherwise it updates
        /// the elapsed time, and only while work has started and not ended.
        /// </summary>
        private void ClockTick(object state)
        {
            if (IsInPause)
            {
                PauseNotification = FormatPauseNotification();
            }
            else
            {
                if (_parent.WorkStartTime.HasValue && !_parent.WorkEndTime.HasValue)
                {
                    FormattedElapsedTime = FormatElapsedTime();
                }
            }
        }

        /// <summary>
        /// Elapsed work is the span from start to end, or to now while unfinished, minus finished
        /// pauses and any open pause. For example, start 08:00, now 09:30:15 and 20 minutes of
        /// finished pauses with no open pause give 1:10:15, shown as 1h 10m 15s. Without a start
        /// time the result stays zero.
        /// </summary>
        private string FormatElapsedTime()
        {
            var totalRegistrationTime = TimeSpan.Zero;
            var now = DateTime.Now;
            if (_parent.WorkEndTime.HasValue) // Finished = Start Time minus Pause Time
            {
                var totalPauseTime = _parent.WorkPauseStartTime.HasValue ? _parent.WorkEndTime.Value - _parent.WorkPauseStartTime.Value : TimeSpan.Zero;
                if (_parent.WorkStartTime.HasValue)
                {
                    totalRegistrationTime = _parent.WorkEndTime.Value - _parent.WorkStartTime.Value - _parent.WorkPauseTotalTime - totalPauseTime;
                }
            }
            else if (_parent.WorkStartTime.HasValue) // Active = Now minus Pause Time
            {
                var totalPauseTime = _parent.WorkPauseStartTime.HasValue ? now - _parent.WorkPauseStartTime.Value : TimeSpan.Zero;
                totalRegistrationTime = now - _parent.WorkStartTime.Value - _parent.WorkPauseTotalTime - totalPauseTime;
            }

            return $"{totalRegistrationTime:h\\h\\ mm\\m\\ ss\\s}";
        }

        private string FormatPauseNotification()
        {
            // Shows only the current pause, not earlier ones, inserted into the localized template
            // as placeholder 0.
            var pauseTime = _parent.WorkPauseStartTime.HasValue ? DateTime.Now - _parent.WorkPauseStartTime.Value : TimeSpan.Zero;
            return string.Format(_parent.Localizations["Notification_Planning_Pause"], $"{pauseTime:h\\h\\ mm\\m\\ ss\\s}");
        }

        /// <summary>
        /// Precedence: no start gives No, and an end time gives Finished even during a pause.
        /// Otherwise an open pause gives Stopped, and anything else gives Progress.
        /// </summary>
        private PlanningRegistrationStatus UpdateRegistrationStatus()
        {
            if (!_parent.WorkStartTime.HasValue)
            {
                return PlanningRegistrationStatus.No;
            }

            if (_parent.WorkEndTime.HasValue)
            {
                return PlanningRegistrationStatus.Finished;
            }

            return _parent.WorkPauseStartTime.HasValue ? PlanningRegistrationStatus.Stopped : PlanningRegistrationStatus.Progress;
        }
    }
}
