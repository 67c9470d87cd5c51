/*
 * Implements the idle state of activity recording. Enter sets the board to a start control showing
 * when the last booking was made, or a notice that none exists. StartStop opens the START input
 * page, whose continue action sends a start.
 */
using System;
using System.Globalization;
using Com.Sage.AllaRix.Reusable.Logging;
using static Com.Sage.AllaRix.Reusable.Localization.Language;

namespace StaffApp.ActivityRecording
{
    public class ActivityRecordingStopped:IActivityRecordingState
    {
        public void Enter(ActivityRecordingController activityRecording)
        {
            try
            {
                var from = activityRecording.LastBooking.TimeFrom;
                var to = activityRecording.LastBooking.TimeTo;
                var dateToShow = activityRecording.LastBooking.Datum;
                // Both times empty means no booking has been recorded yet.
                if (string.IsNullOrEmpty(from) && string.IsNullOrEmpty(to))
                {
                    activityRecording.SetBoardControl(GetTextById(338, "Leistungserfassung starten"),
                        GetTextById(347,
                            "Sie haben noch keine Leistungserfassung erfasst!"), "Start.png");
                }
                else
                {
                    // The end time is shown when present, and the start time when the booking has
                    // no end.
                    var fromToShow = string.IsNullOrEmpty(to) ? @from : to;

                    // Datum must be in dd-MM-yyyy form and is shown as dd.MM.yyyy. Any other form
                    // makes ParseExact throw, which is logged and leaves the board unchanged.
                    activityRecording.SetBoardControl(GetTextById(338, "Leistungserfassung starten"),
                        GetTextById(348, "Zuletzt gebucht am") + " " +
                        DateTime.ParseExact(dateToShow, "dd-MM-yyyy", CultureInfo.InvariantCulture).ToString("dd.MM.yyyy") +
                        " " + GetTextById(64,"um") +" " + fromToShow+ " " + GetTextById(67, "Uhr"), "Start.png");
                }
            }
            catch (Exception e) 
            {
                Logger.Debug("LastBooking has errors: " + e);
            }
        }

        public void StartStop(ActivityRecordingController activityRecording)
        {
            var page = new ActivityRecordingInputPage {ActivityRecording = activityRecording};
            page.ActionToContinue = inputPage =>
            {
                // Continue is handled only for InputPage instances; anything else throws.
                var input = inputPage as UIElements.InputPage;
                if (input != null)
                {
                    activityRecording.SendStart(input);
                }
                else
                {
                    throw new Exception("Page is not a InputPage");
                }
            };
            page.Init(activityRecording.LastBooking, ActivityRecordingInputPage.Type.START);
            activityRecording.OpenPage(page);
        }
    }
}
