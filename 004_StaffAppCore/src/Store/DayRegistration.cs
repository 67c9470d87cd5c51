/*
 * Records a workday's start, optional end, current pause start, accumulated pause time and sync
 * state.
 */
using System;

namespace StaffApp.Core.Store
{
	public class DayRegistration
	{
		public DateTime StartRegistration { get; set; }
		public DateTime? EndRegistration { get; set; }
		public DateTime? WorkPauseStartTime { get; set; }
		public TimeSpan WorkPauseTotalTime { get; set; }
		public bool IsSynced { get; set; }
	}
}
