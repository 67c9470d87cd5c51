/*
 * A runnable job whose asynchronous Execute reports its outcome as a bool.
 */
using System.Threading.Tasks;

namespace StaffApp.Core.Services
{
    public interface IJobProcess
    {
        Task<bool> Execute();
    }
}
