/*
 * Identifies a customer, contract, location and contract category by GUID strings, plus a free
 * description; IActionService.AddExtraTask posts it as JSON.
 */
using Infrastructure.Shared.Enums;

namespace StaffApp.Core.Services.Contract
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
