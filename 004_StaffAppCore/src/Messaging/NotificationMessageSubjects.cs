/*
 * Upper-case keys for notifications about registration sync, downloads, connectivity, location and
 * NFC problems, SMS outcomes, sent requests, synced data and failed requests.
 */
namespace StaffApp.Core.Messaging
{
    public static class NotificationMessageSubjects
    {
        public const string SyncRegistration = "SYNC_REGISTRATION";
        public const string SyncRegistrationFinished = "SYNC_REGISTRATION_FINISHED";
        /// <summary>
        /// The value FILE_DOWNLOADING does not follow the identifier, so trace this key by its
        /// value when searching.
        /// </summary>
        public const string Downloading = "FILE_DOWNLOADING";
        public const string PlanningSynced = "PLANNING_SYNCED";
        public const string CommercialQuestionSent = "COMMERCIAL_QUESTION_SENT";
        public const string HrVariaRequestSent = "HR_VARIA_REQUEST_SENT";
        public const string LocationNotInRange = "LOCATION_NOT_IN_RANGE";
        public const string NfcNotAvailable = "NFC_NOTAVAILABLE";
        public const string NoConnection = "NO_CONNECTION";
        public const string ConnectionLost = "CONNECTION_LOST";
        public const string ConnectionRestored = "CONNECTION_RESTORED";
        /// <summary>
        /// The value is simply CLEAR, unlike the longer keys around it.
        /// </summary>
        public const string ClearNotification = "CLEAR";
        public const string SmsSuccessMessage = "SMS_SENT_SUCCESSFULLY";
        public const string SmSFailedMessage = "SMS_SENT_FAILED";
        public const string LocationCouldNotBeDetermined = "LOCATION_COULD_NOT_BE_DETERMINED";
        public const string LocationNoPermission = "LOCATION_NO_PERMISSION";
        public const string AcquiringLocation = "ACQUIRING_LOCATION";
        public const string NoConcurrentPlanningNotification = "NOCONCURRENTPLANNING_NOTIFICATION";
        public const string PlainInfoMessage = "PLAIN_INFO_MESSAGE";
        public const string HrDocumentsSynced = "HR_DOCUMENTS_SYNCED";
        public const string ExecutionSynced = "EXECUTION_SYNCED";
        /// <summary>
        /// RequestFailed carries the value BAD_REQUEST, another key whose text differs from its
        /// identifier.
        /// </summary>
        public const string RequestFailed = "BAD_REQUEST";
    }
}
