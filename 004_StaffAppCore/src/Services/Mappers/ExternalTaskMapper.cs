/*
 * Builds a contract ExtraTask from a store ExtraTask by copying its contract, category, customer
 * and location guids and its description; nothing else is carried over, and a null input maps to
 * null.
 */
namespace StaffApp.Core.Services.Mappers
{
    using Contract;

    public static class ExternalTaskMapper
    {
        public static ExtraTask MapToContract(this Store.ExtraTask extraTask)
        {
            if (extraTask == null)
            {
                return null;
            }

            return new ExtraTask
            {
                ContractGuid = extraTask.ContractGuid,
                Description = extraTask.Description,
                ContractCategoryGuid = extraTask.ContractCategoryGuid,
                CustomerGuid = extraTask.CustomerGuid,
                LocationGuid = extraTask.LocationGuid
            };
        }
    }
}
