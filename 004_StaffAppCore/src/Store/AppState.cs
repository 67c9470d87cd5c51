/*
 * Holds the app's persisted startup and session flags and answers whether initial loading and
 * login data are complete. Three nested state objects carry per-version, per-login and per-day
 * readiness flags. The two Is...Finished checks read those flags, while UpdateForNewVersion and
 * UpdateForFirstUseOfDay clear them so the data is fetched again. CreateNew builds a fresh
 * instance, Clone makes an independent copy, and ToString renders the whole state as JSON.
 */
using System;
using Newtonsoft.Json;

namespace StaffApp.Core.Store
{
    public class AppState : ICloneable
    {
        public bool HasIntroShown { get; set; }
        public int Language { get; set; }

        public LayoutEnum Layout { get; set; }

        public string CultureName { get; set; } = "nl";
        /// <summary>
        /// A public field rather than a property, yet Json.NET serializes public fields too, so it
        /// appears in ToString output. It stays MinValue until CreateNew or one of the Update
        /// methods stamps the current UTC time.
        /// </summary>
        public DateTime LastAppStart = DateTime.MinValue;

        public string Version { get; set; } = "none";

        public VersionState LastKnownVersionState { get; set; } = new VersionState();

        public LoginState LastKnownLoginState { get; set; } = new LoginState();

        public DayState LastDayState { get; set; } = new DayState();

        /// <summary>
        /// Localisations are required in every case. Only when a non-blank authentication token
        /// exists must the version state also report initial config and feedback items. Example: no
        /// token and HasLocalisations true gives true, while a token with HasInitialConfig false
        /// gives false.
        /// </summary>
        public bool IsInitFinished()
        {
            if (!LastKnownVersionState.HasLocalisations)
                return false;

            if (!string.IsNullOrWhiteSpace(LastKnownLoginState.AuthenticationToken))
            {
                if (!LastKnownVersionState.HasInitialConfig)
                    return false;
                if (!LastKnownVersionState.HasInitialFeedbackItems)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// True only when a non-blank token exists and all three login-state flags are set; any
        /// single missing flag returns false.
        /// </summary>
        public bool IsLogInFinished()
        {
            if (string.IsNullOrWhiteSpace(LastKnownLoginState.AuthenticationToken))
                return false;

            if (!LastKnownLoginState.HasInitialConfig)
                return false;

            if (!LastKnownLoginState.HasInitialGlobalConfig)
                return false;

            if (!LastKnownLoginState.HasInitialFeedbackItems)
                return false;

            return true;
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static AppState CreateNew(string version)
        {
            return new AppState
            {
                Version = version,
                LastAppStart = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Resets every readiness flag in the version, login and day states, so both Is...Finished
        /// checks return false until loading sets the flags again. Intro, language, culture, layout
        /// and the authentication token itself are kept.
        /// </summary>
        public void UpdateForNewVersion(string newVersion)
        {
            Version = newVersion;
            LastAppStart = DateTime.UtcNow;
            LastKnownVersionState.HasLocalisations = false;
            LastKnownVersionState.HasInitialConfig = false;
            LastKnownVersionState.HasInitialGlobalConfig = false;
            LastKnownVersionState.HasInitialFeedbackItems = false;
            LastKnownLoginState.HasInitialConfig = false;
            LastKnownLoginState.HasInitialGlobalConfig = false;
            LastKnownLoginState.HasInitialFeedbackItems = false;
            LastDayState.HasInitialConfig = false;
            LastDayState.HasInitialGlobalConfig = false;
            LastDayState.HasInitialFeedbackItems = false;
            LastDayState.HasProfilePicture = false;
            LastDayState.HasProducts = false;
            LastDayState.HasProductLabels = false;
            LastDayState.HasVATCategories = false;
            LastDayState.HasResources = false;
        }

        /// <summary>
        /// Clears only the day-state flags and leaves version and login readiness intact, so daily
        /// data is refetched without repeating the per-version loading.
        /// </summary>
        public void UpdateForFirstUseOfDay()
        {
            LastAppStart = DateTime.UtcNow;
            LastDayState.HasInitialConfig = false;
            LastDayState.HasInitialGlobalConfig = false;
            LastDayState.HasInitialFeedbackItems = false;
            LastDayState.HasProfilePicture = false;
            LastDayState.HasProducts = false;
            LastDayState.HasProductLabels = false;
            LastDayState.HasVATCategories = false;
            LastDayState.HasResources = false;
        }

        /// <summary>
        /// Nested states are replaced by the objects their own Clone methods return, rather than
        /// shared with this instance.
        /// </summary>
        public object Clone()
        {
            return new AppState
            {
                HasIntroShown = HasIntroShown,
                Language = Language,
                Layout = Layout,
                CultureName = CultureName,
                LastAppStart = LastAppStart,
                Version = Version,
                LastKnownVersionState = (VersionState)LastKnownVersionState.Clone(),
                LastKnownLoginState = (LoginState)LastKnownLoginState.Clone(),
                LastDayState = (DayState)LastDayState.Clone()
            };
        }
    }

}
