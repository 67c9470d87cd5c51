/*
 * Applies the key/value rules of a configuration contract onto a ConfigurationRules object,
 * parsing each string value with FromStringConverter into the matching flag or number. The target
 * is updated in place and returned. When no target is passed, ConfigurationRules.Basic is the
 * starting point. Any key absent from the contract keeps its existing value, so the result is the
 * defaults overlaid by whatever the contract supplies.
 */
namespace StaffApp.Core.Services.Mappers
{
	using System.Linq;
	using Contract;
	using Infrastructure.Shared.Helpers;
	using Store;

	public static class ConfigurationMapper
	{
		public static ConfigurationRules MapToStore(this Configuration configContract, ConfigurationRules rules)
		{
			// A null rules argument falls back to ConfigurationRules.Basic, and that object is
			// then the one modified and returned.
			rules = rules ?? ConfigurationRules.Basic;

			if (configContract == null)
			{
				return rules;
			}

			if (configContract.ConfigurationRules == null)
			{
				return rules;
			}

			// This early exit covers an empty list; the loop below would also leave rules
			// untouched in that case.
			if (!configContract.ConfigurationRules.Any())
			{
				return rules;
			}

			// Null entries are skipped, and keys with no case below are ignored. If the same key
			// appears twice, the later entry wins, because each assignment overwrites the previous
			// one.
			foreach (var rule in configContract.ConfigurationRules.Where(x => x != null))
			{
				switch (rule.Key)
				{
					case ConfigurationRuleKey.HasDayTimeRegistration:
						rules.HasDayTimeRegistrationEnabled = FromStringConverter.GetValue<bool>(rule.Value);
						break;
					case ConfigurationRuleKey.HasSendCommercialQuestions:
						rules.HasSendCommercialQuestionsEnabled = FromStringConverter.GetValue<bool>(rule.Value);
						break;
					case ConfigurationRuleKey.HasRegisterExtraTasks:
						rules.HasRegisterExtraTasksEnabled = FromStringConverter.GetValue<bool>(rule.Value);
						break;
					case ConfigurationRuleKey.HasRegisterInternalTasks:
						rules.HasRegisterInternalTasksEnabled = FromStringConverter.GetValue<bool>(rule.Value);
						break;
					case ConfigurationRuleKey.HasRequestVacation:
						rules.HasRequestVacationEnabled = FromStringConverter.GetValue<bool>(rule.Value);
						break;
					case ConfigurationRuleKey.HasMyDocuments:
						rules.HasMyDocumentsEnabled = FromStringConverter.GetValue<bool>(rule.Value);
						break;
					case ConfigurationRuleKey.HasCompanyDocuments:
						rules.HasCompanyDocumentsEnabled = FromStringConverter.GetValue<bool>(rule.Value);
						break;
					case ConfigurationRuleKey.HasClientContactInformation:
						rules.HasClientContactInformationEnabled = FromStringConverter.GetValue<bool>(rule.Value);
						break;
					case ConfigurationRuleKey.HasPauseTimeRegistration:
						rules.HasPauseTimeRegistrationEnabled = FromStringConverter.GetValue<bool>(rule.Value);
						break;
					case ConfigurationRuleKey.HasExtraTaskCreateNewCustomer:
						rules.HasExtraTaskCreateNewCustomerEnabled = FromStringConverter.GetValue<bool>(rule.Value);
						break;
					case ConfigurationRuleKey.HasExtraTaskUseExistingContract:
						rules.HasExtraTaskUseExistingContractEnabled = FromStringConverter.GetValue<bool>(rule.Value);
						break;
					case ConfigurationRuleKey.HasExtraTaskCreateNewContract:
						rules.HasExtraTaskCreateNewContractEnabled = FromStringConverter.GetValue<bool>(rule.Value);
						break;
					case ConfigurationRuleKey.GpsLocalizationToleranceRadius:
						// The parsed integer is divided by 1000 as a double, so "250" becomes 0.25
						// and "1500" becomes 1.5.
						rules.GpsLocalizationToleranceRadius = FromStringConverter.GetValue<int>(rule.Value) / 1000d;
						break;
					case ConfigurationRuleKey.HasShowHQAddressInApp:
						rules.HasShowHQAddressInApp = FromStringConverter.GetValue<bool>(rule.Value);
						break;
					case ConfigurationRuleKey.IsSubContractor:
						rules.IsSubContractor = FromStringConverter.GetValue<bool>(rule.Value);
						break;
					case ConfigurationRuleKey.HasEditInvoice:
						rules.HasEditInvoiceEnabled = FromStringConverter.GetValue<bool>(rule.Value);
						break;
				}
			}

			// The same instance that was received, or defaulted, is returned, so a caller-supplied
			// object already reflects the changes.
			return rules;
		}
	}
}
