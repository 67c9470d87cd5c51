using Infrastructure.Shared.Enums;

namespace StaffApp.Core.ViewModels
{
    public partial class StopPlanningWizard
    {
        /// <summary>
        /// Checks whether the distance was determined and lies within the GPS tolerance of the site.
        /// Stopping goes on either way; a failed check is recorded on the stop as a location problem.
        /// </summary>
        /// <returns>Null when the position lies within the tolerance, else ProblemOccured.</returns>
        private LocationCheckRegistrationProblem? ValidateGeolocationProximity()
        {
            if (!this._distance.HasValue || this._distance.Value > this._gpsTolerance)
            {
                this._appLog.LogEvent("GeoValidateNOK_Stop", this._planningModel.ReferenceGuid);
                return LocationCheckRegistrationProblem.ProblemOccured;
            }

            this._appLog.LogEvent("GeoValidateOK_Stop", this._planningModel.ReferenceGuid);
            return null;
        }
    }
}
