/*
 * Returns the current Coordinates asynchronously; optional callbacks run when acquiring a new
 * location starts and stops.
 */
using Infrastructure.Shared.Helpers;
using System;
using System.Threading.Tasks;

namespace StaffApp.Core.Helpers.Managers
{
    public interface ILocationManager
    {
        Task<Coordinates> GetCurrentLocation(Action startAquiringNewLocation = null, Action stopAquiringNewLocation = null);
    }
}
