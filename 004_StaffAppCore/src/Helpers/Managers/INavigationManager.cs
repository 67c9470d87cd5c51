/*
 * Starts navigation asynchronously from the page and location data of an IMustNavigate.
 */
using System.Threading.Tasks;

namespace StaffApp.Core.Helpers.Managers
{
    public interface INavigationManager
    {
        Task StartNavigation(IMustNavigate parent);
    }
}
