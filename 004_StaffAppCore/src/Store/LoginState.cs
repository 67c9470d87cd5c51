/*
 * Holds the login token, username and host, plus flags for data already fetched and for a needed
 * localization refresh. MustClearUserDate compares the stored username and host with new ones.
 * Clone gives a copy with its own TokenInfo.
 */
using System;

namespace StaffApp.Core.Store
{
    public class LoginState : ICloneable
    {
        //Information of the logged in user
        public string AuthenticationToken { get; set; }
        /// <summary>
        /// Starts as a fresh TokenInfo, so a new instance never has a null Token unless one is
        /// assigned.
        /// </summary>
        public TokenInfo Token { get; set; } = new TokenInfo();
        public string Username { get; set; }
        public string Hostname { get; set; }

        //Information about the data that we have downloaded
        public bool HasInitialConfig { get; set; }
        public bool HasInitialGlobalConfig { get; set; }
        public bool HasInitialFeedbackItems { get; set; }
        public bool HasProfilePicture { get; set; }
        public bool MustRefreshLocalizations { get; set; }

        /// <summary>
        /// Returns false when nothing is stored, since there is no earlier user to compare with.
        /// Values are trimmed and compared ignoring case, so a stored "User1 " matches "user1" and
        /// gives false, while a stored "user1" against null gives true.
        /// </summary>
        public bool MustClearUserDate(string username, string hostname)
        {
            if (!String.IsNullOrWhiteSpace(Username) && !String.Equals(Username?.Trim(), username?.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                // Different user
                return true;
            }

            // Reached only when the username matches or none is stored, so this catches the same
            // user on another host.
            if (!String.IsNullOrWhiteSpace(Hostname) && !String.Equals(Hostname?.Trim(), hostname?.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                // Same username but different host
                return true;
            }

            return false;
        }

        public object Clone()
        {
            // Copies all nine properties. Token is cloned rather than shared, so editing the
            // copy's token leaves this one unchanged, and a null Token stays null.
            return new LoginState {
                AuthenticationToken = AuthenticationToken,
                Token = (TokenInfo) Token?.Clone(),
                HasInitialConfig = HasInitialConfig,
                HasInitialGlobalConfig = HasInitialGlobalConfig,
                HasProfilePicture = HasProfilePicture,
                HasInitialFeedbackItems = HasInitialFeedbackItems,
                Username = Username,
                Hostname = Hostname,
                MustRefreshLocalizations = MustRefreshLocalizations
            };

        }
    }
}
