/*
 * Subject strings for synchronization steps: downloads of translations, configuration, feedback
 * items, planning, products, resources, VAT categories, HR documents and the profile picture, the
 * login authentication step, and two uploads.
 */
namespace StaffApp.Core.Messaging
{
    public static class MessageSubjects
    {
        public const string DownloadingTranslations = "Downloading_Translations";
        public const string DownloadingConfiguration = "Downloading_Configuration";
        public const string DownloadingGlobalConfiguration = "Downloading_Global_Configuration";
        public const string DownloadingFeedbackItems = "Downloading_Feedback_Items";
        public const string LoginAuthentication = "Login_Authentication";
        public const string DownloadingPlanning = "Downloading_Planning";
        public const string DownloadingProducts = "Downloading_Products";
        public const string DownloadingProductLabels = "Downloading_ProductLabels";
        public const string DownloadingResources = "Downloading_Resources";
        public const string DownloadingVatCategory = "Downloading_VatCategory";
        public const string DownloadingHrDocuments = "Downloading_HrDocuments";
        /// <summary>
        /// These last three values drop the underscores used above and equal their identifiers
        /// exactly, so an underscored spelling of them would not match.
        /// </summary>
        public const string UploadRegistration = "UploadRegistration";
        public const string UploadDayRegistration = "UploadDayRegistration";
        public const string DownloadingProfilePicture = "DownloadingProfilePicture";
    }
}
