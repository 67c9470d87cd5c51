/*
 * String constants naming background jobs: a startup sync, downloads of configuration, planning,
 * products, labels, resources, VAT categories and other data sets, and uploads of executions and
 * day registrations.
 */
namespace StaffApp.Core.Messaging
{
    public static class JobNames

    {
        /// <summary>
        /// Every value here equals its identifier, so renaming an identifier keeps the text the
        /// same, while changing a value changes what any comparison against it matches.
        /// </summary>
        public const string ApplicationStartedSync = "ApplicationStartedSync";
        public const string ConfigurationDownload = "ConfigurationDownload";
        public const string GlobalConfigurationDownload = "GlobalConfigurationDownload";
        public const string FeedbackItemsDownload = "FeedbackItemsDownload";
        public const string PlanningDownload = "PlanningDownload";
        public const string ProductsDownload = "ProductsDownload";
        public const string ProductLabelsDownload = "ProductLabelsDownload";
        public const string ProfilePictureDownload = "ProfilePictureDownload";
        public const string ResourcesDownload = "ResourcesDownload";
        public const string VATCategoriesDownload = "VATCategoriesDownload";
        public const string ExecutionUpload = "ExecutionUpload";
        public const string DayRegistrationUpload = "DayRegistrationUpload";
    }
}
