/*
 * Marks objects whose setup runs through an awaitable Initialize call.
 */
using System.Threading.Tasks;

namespace StaffApp.Core.Helpers
{
    public interface IHasInitialize
    {
        Task Initialize();
    }
}
