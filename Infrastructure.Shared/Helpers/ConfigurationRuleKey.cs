/*
 * Gives each configuration rule key a name, so code looks a rule up by constant rather than by a
 * bare number.
 */
namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// The keys of the configuration rules the server sends (ConfigurationRule.Key).
    /// </summary>
    public static class ConfigurationRuleKey
    {
        /// <summary>
        /// Each value must equal the key the server sends, so changing a number breaks the match
        /// with that rule.
        /// </summary>
        public const int HasDayTimeRegistration = 1;
        public const int HasSendCommercialQuestions = 2;
        public const int HasRegisterExtraTasks = 3;
        public const int HasRegisterInternalTasks = 4;
        public const int HasRequestVacation = 5;
        public const int HasMyDocuments = 6;
        public const int HasCompanyDocuments = 7;
        public const int HasClientContactInformation = 8;
        public const int HasPauseTimeRegistration = 9;
        public const int HasExtraTaskCreateNewCustomer = 10;
        public const int HasExtraTaskUseExistingContract = 11;
        public const int HasExtraTaskCreateNewContract = 12;
        /// <summary>
        /// Unlike the Has and Is keys around it, this name stands for a radius, so its value is a
        /// number rather than a switch.
        /// </summary>
        public const int GpsLocalizationToleranceRadius = 13;
        public const int HasShowHQAddressInApp = 14;
        public const int IsSubContractor = 15;
        public const int HasEditInvoice = 16;
    }
}
