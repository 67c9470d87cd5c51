/*
 * Message naming a job, fixed at construction, with an optional settable arguments string.
 */
namespace StaffApp.Core.Messaging
{
    public class JobMessage
    {
        public string JobName { get; }
        public JobMessage(string jobName)
        {
            JobName = jobName;
        }

        public string Arguments { get; set; }
    }
}
