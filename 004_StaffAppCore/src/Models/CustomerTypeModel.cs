/*
 * Gives a customer type its display name by looking up a localization key for the enum value. The
 * name is resolved on every read, so it follows the current contents of the dictionary passed to
 * the constructor.
 */
using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Extensions;

namespace StaffApp.Core.Models
{
    public class CustomerTypeModel
    {
        private readonly DefaultValueDictionary<string, string> _localizations;

        public CustomerTypeModel(DefaultValueDictionary<string, string> localizations, CustomerTypeEnum customerTypeEnum) 
        {
            CustomerTypeEnum = customerTypeEnum;
            _localizations = localizations;
        }

        public string Name
        {
            get
            {
                switch (CustomerTypeEnum)
                {
                    case CustomerTypeEnum.Individual:
                        return _localizations["CustomerType_PrivateIndividual_Label"];
                    case CustomerTypeEnum.OneManBusiness:
                        return _localizations["CustomerType_OnePersonBusiness_Label"];
                    case CustomerTypeEnum.Company:
                        return _localizations["CustomerType_Company_Label"];
                    case CustomerTypeEnum.Association:
                        return _localizations["CustomerType_Association_Label"];
                    case CustomerTypeEnum.PublicAdministration:
                        return _localizations["CustomerType_PublicAdministration_Label"];
                    // Values without a dedicated key use the enum member's own name as the lookup
                    // key, e.g. a member X reads localizations["X"].
                    default:
                        return _localizations[CustomerTypeEnum.ToString()];
                }
            }
        }

        public CustomerTypeEnum CustomerTypeEnum { get; }
    }
}
