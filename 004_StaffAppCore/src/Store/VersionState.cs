/*
 * Readiness flags tied to the installed app version; AppState reads them and clears them when the
 * version changes. Clone returns a new instance with all four flags copied.
 */
using System;

namespace StaffApp.Core.Store
{
    public class VersionState : ICloneable
    {
        public bool HasLocalisations { get; set; }
        public bool HasInitialConfig { get; set; }
        public bool HasInitialFeedbackItems { get; set; }
        public bool HasInitialGlobalConfig { get; set; }

        public object Clone()
        {
            return new VersionState
            {
                HasInitialConfig = HasInitialConfig,
                HasLocalisations = HasLocalisations,
                HasInitialFeedbackItems = HasInitialFeedbackItems,
                HasInitialGlobalConfig = HasInitialGlobalConfig
            };
        }
    }
}
