/*
 * Builds an IJobProcess from a job name, argument string, topic and registration.
 */
namespace StaffApp.Core.Services
{
    public interface IJobProcessFactory
    {
        IJobProcess GetJobProcess(string name, string arguments, string topic, JobRegistration registration);
    }
}
