/*
 * Sends analytics events and error reports to App Center, each tagged with a SHA-256 hash of the
 * stored login token as the user id. GetUserId loads AppState, prefers the decrypted token and
 * otherwise decrypts the authentication token. LogEvent and LogError build a string dictionary for
 * Analytics. SendAppState files a crash report with attachments.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Infrastructure.Shared.Exceptions;
using Infrastructure.Shared.Helpers;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using StaffApp.Core.Helpers.Managers;
using StaffApp.Core.Store;

namespace StaffApp.Core.Helpers
{
    public class AppLog : IAppLog
    {
        private IStorageFactory _storageFactory;
        private ILocationManager _locationManager;
        private readonly Func<SimpleAES> _simpleAesFactory;

        public AppLog(IStorageFactory storageFactory, Func<SimpleAES> simpleAesFactory, ILocationManager locationManager)
        {
            _storageFactory = storageFactory;
            _simpleAesFactory = simpleAesFactory;
            _locationManager = locationManager;
        }

        private async Task<string> GetUserId()
        {
            try
            { 
            var state = await _storageFactory.GetItemStore<AppState>(true).Load();

            //Try the decrypted token first
            var token = state.LastKnownLoginState.Token.DecryptedToken;

            //If empty, try to get the authentication token
            if (string.IsNullOrEmpty(token))
            {
                // Reached only when the decrypted token is null or empty; the factory supplies a
                // new SimpleAES instance on each call.
                token = _simpleAesFactory().Decrypt(state.LastKnownLoginState.AuthenticationToken);
            }

            return HashToken(token);
            }
            catch (Exception e)
            {
                // Any failure, including a missing login state, yields this marker with the
                // exception message instead of a hash.
                return "UnknownUser,"+e.Message;
            }
        }

        /// <summary>
        /// Returns uppercase hex of the SHA-256 digest, 64 characters once BitConverter's dashes
        /// are stripped; null or empty input is returned unchanged.
        /// </summary>
        private static string HashToken(string token)
        {
            if (string.IsNullOrEmpty(token)) return token;
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(token));
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }

        private async Task<string> GetLocation()
        {
            // Runs the location lookup on a thread-pool thread; the coordinate's ToString is what
            // lands in ActionLocation.
            var coord = await Task.Run(() => _locationManager.GetCurrentLocation());
            return coord.ToString();
        }

        /// <summary>
        /// The caller resumes at the first await and cannot wait for completion. ActionLocation
        /// stays empty unless location is true, and SyncTime is added only when given, in the
        /// sortable "s" pattern.
        /// </summary>
        public async void LogEvent(string name, string key = "", DateTime? syncDateTime = null, bool location = false)
        {
            var userId = await GetUserId();
            var paramdDictionary = new Dictionary<string, string> { { "UserId", userId }, { "ActionLocation", "" },  { "LocalTime", DateTime.Now.ToString("s") }, { "Key", key } };

            if (location)
            {
                var coordinates = await GetLocation();
                paramdDictionary["ActionLocation"] = coordinates;
            }

            if (syncDateTime.HasValue)
            {
                paramdDictionary.Add("SyncTime", syncDateTime.Value.ToString("s"));
            }

            AppCenter.SetUserId(userId);
            Analytics.TrackEvent(name, paramdDictionary);
        }

        /// <summary>
        /// Reports the failure as an ordinary analytics event carrying only the exception message;
        /// ActionLocation is always empty here.
        /// </summary>
        public async void LogError(string name, Exception ex, string key = "")
        {
            var userId = await GetUserId();
            var paramdDictionary = new Dictionary<string, string> { { "UserId", userId},  { "ActionLocation", "" }, { "LocalTime", DateTime.Now.ToString("s") }, { "Key", key }, { "Exception", ex.Message } };
            AppCenter.SetUserId(userId);
            Analytics.TrackEvent(name, paramdDictionary);
        }

        public async void SendAppState(string msg = "SendState")
        {
            AppCenter.SetUserId(await GetUserId());
            // The exception is created, never thrown, so that StoreFileHandler's attachments reach
            // Crashes with a report.
            Crashes.TrackError(new SendStateException(msg), null, StoreFileHandler.GetErrorAttachmentLog());
        }
    }
}
