/*
 * Shows a start-planning wizard asynchronously and returns a bool outcome.
 */
using System.Threading.Tasks;

namespace StaffApp.Core.ViewModels
{
    public interface IStartPlanningWizard
    {
        Task<bool> Show();
    }
}
