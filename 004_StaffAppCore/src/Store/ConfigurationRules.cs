/*
 * Holds a set of feature switches plus a list layout preference and a GPS tolerance radius, with a
 * default set and a copy method. Basic builds the default set. Clone gives a property-by-property
 * copy, which lets a list of these rules be kept in CachedListStore, since that store clones every
 * element it hands out.
 */
using Infrastructure.Shared.Enums;
using System;

namespace StaffApp.Core.Store
{
    public class ConfigurationRules : ICloneable
    {
        public bool HasDayTimeRegistrationEnabled { get; set; }
        public bool HasSendCommercialQuestionsEnabled { get; set; }
        public bool HasRegisterExtraTasksEnabled { get; set; }
        public bool HasRegisterInternalTasksEnabled { get; set; }
        public bool HasRequestVacationEnabled { get; set; }
        public bool HasMyDocumentsEnabled { get; set; }
        public bool HasCompanyDocumentsEnabled { get; set; }
        public bool HasClientContactInformationEnabled { get; set; }
        public bool HasPauseTimeRegistrationEnabled { get; set; }
        public bool HasExtraTaskCreateNewCustomerEnabled { get; set; }
        public bool HasExtraTaskUseExistingContractEnabled { get; set; }
        public bool HasExtraTaskCreateNewContractEnabled { get; set; }
        public ListLayoutEnum PlanningListLayoutPreference { get; set; }
        public double GpsLocalizationToleranceRadius { get; set; }
        public bool HasShowHQAddressInApp { get; set; }
        public bool IsSubContractor { get; set; }
        public bool HasEditInvoiceEnabled { get; set; }

        /// <summary>
        /// Builds a new instance on every get, so changing the result never alters later defaults.
        /// Only pause time registration, company documents, my documents and vacation requests are
        /// on. The list layout groups by date, the GPS tolerance radius is 0.5, and every other
        /// switch is off.
        /// </summary>
        public static ConfigurationRules Basic
        {
            get
            {
                return new ConfigurationRules()
                {
                    HasPauseTimeRegistrationEnabled = true,
                    PlanningListLayoutPreference = ListLayoutEnum.GroupByDate,
                    HasClientContactInformationEnabled = false,
                    HasDayTimeRegistrationEnabled = false,
                    HasCompanyDocumentsEnabled = true,
                    HasMyDocumentsEnabled = true,
                    HasRequestVacationEnabled = true,
                    HasRegisterInternalTasksEnabled = false,
                    HasRegisterExtraTasksEnabled = false,
                    HasExtraTaskCreateNewContractEnabled = false,
                    HasExtraTaskCreateNewCustomerEnabled = false,
                    HasExtraTaskUseExistingContractEnabled = false,
                    HasSendCommercialQuestionsEnabled = false,
                    GpsLocalizationToleranceRadius = 0.5,
                    HasShowHQAddressInApp = false,
                    IsSubContractor = false,
                    HasEditInvoiceEnabled = false
                };
            }
        }

        /// <summary>
        /// Copies each of the seventeen properties by value. A property added to the class but not
        /// listed here comes back with its type's default in the copy, so the class and this list
        /// have to be kept in step.
        /// </summary>
        public object Clone()
        {
            return new ConfigurationRules()
            {
                HasSendCommercialQuestionsEnabled = HasSendCommercialQuestionsEnabled,
                HasExtraTaskUseExistingContractEnabled = HasExtraTaskUseExistingContractEnabled,
                HasRegisterInternalTasksEnabled = HasRegisterInternalTasksEnabled,
                PlanningListLayoutPreference = PlanningListLayoutPreference,
                HasExtraTaskCreateNewContractEnabled = HasExtraTaskCreateNewContractEnabled,
                HasExtraTaskCreateNewCustomerEnabled = HasExtraTaskCreateNewCustomerEnabled,
                HasDayTimeRegistrationEnabled = HasDayTimeRegistrationEnabled,
                HasRegisterExtraTasksEnabled = HasRegisterExtraTasksEnabled,
                HasPauseTimeRegistrationEnabled = HasPauseTimeRegistrationEnabled,
                HasRequestVacationEnabled = HasRequestVacationEnabled,
                HasClientContactInformationEnabled = HasClientContactInformationEnabled,
                HasCompanyDocumentsEnabled = HasCompanyDocumentsEnabled,
                HasMyDocumentsEnabled = HasMyDocumentsEnabled,
                GpsLocalizationToleranceRadius = GpsLocalizationToleranceRadius,
                HasShowHQAddressInApp = HasShowHQAddressInApp,
                IsSubContractor = IsSubContractor,
                HasEditInvoiceEnabled = HasEditInvoiceEnabled
            };
        }
    }
}
