/*
 * Marks objects that expose an explicit Destroy teardown step for callers to invoke.
 */
namespace StaffApp.Core.Helpers
{
    public interface IHasDestroy
    {
        void Destroy();
    }
}
