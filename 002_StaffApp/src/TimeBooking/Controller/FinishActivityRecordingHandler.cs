/*
 * Declares a parameterless callback signature that passes no data to its subscribers.
 */
namespace StaffApp.TimeBooking.Controller
{
    public delegate void FinishActivityRecordingHandler();
}
