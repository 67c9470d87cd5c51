/*
 * Contract for recording states: Enter sets the board, StartStop opens an input page.
 */
namespace StaffApp.ActivityRecording
{
    public interface IActivityRecordingState
    {
        void Enter(ActivityRecordingController activityRecording);

        void StartStop(ActivityRecordingController activityRecording);
    }
}
