/*
 * Hides the activity-recording tile when it becomes the state and ignores start/stop taps, so the
 * feature stays inactive until another state is assigned.
 */
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.SessionManagement.Models;
using Xamarin.Forms;

namespace StaffApp.ActivityRecording
{
    public class ActivityRecordingFeatureDisabled : IActivityRecordingState
    {
        public void Enter(ActivityRecordingController activityRecording)
            => activityRecording.SetBoardControlVisible(false);

        public void StartStop(ActivityRecordingController activityRecording) { }
    }
}
