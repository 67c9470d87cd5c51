/*
 * Describes an extra task by its description and by GUID references to customer, contract,
 * location and contract category.
 */
namespace StaffApp.Core.Store
{
    public class ExtraTask
    {
        public string CustomerGuid { get; set; }
        public string ContractGuid { get; set; }
        public string LocationGuid { get; set; }
        public string ContractCategoryGuid { get; set; }
        public string Description { get; set; }
    }
}
