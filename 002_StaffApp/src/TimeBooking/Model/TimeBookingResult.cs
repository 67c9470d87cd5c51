/*
 * Pairs a time span with the chosen booking reason.
 */
using Com.Sage.AllaRix.Reusable.Localization;
using StaffApp.DataObjects;
using System;

namespace StaffApp.TimeBooking.Model
{
    public struct TimeBookingResult
    {
        public readonly TimeSpan time;
        public readonly AbsenceType reason;

        public TimeBookingResult(TimeSpan time, AbsenceType reason)
        {
            this.time = time;
            // A placeholder reason is stored as null, so CreateBooking sends no reason code for
            // it.
            this.reason = reason == null || reason.IsPlaceholder ? null : reason;
        }
    }
}
