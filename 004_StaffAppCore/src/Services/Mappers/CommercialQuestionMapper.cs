/*
 * Copies a store CommercialQuestion into its contract counterpart field for field: customer
 * contact data, requested execution date and task description. A null input maps to null rather
 * than throwing, and no value is validated or reshaped.
 */
namespace StaffApp.Core.Services.Mappers
{
    using Services.Contract;

    public static class CommercialQuestionMapper
    {
        public static CommercialQuestion MapToContract(this Store.CommercialQuestion commercialQuestion)
        {
            if (commercialQuestion == null)
            {
                return null;
            }

            return new CommercialQuestion
            {
                CustomerEmail = commercialQuestion.CustomerEmail,
                CustomerName = commercialQuestion.CustomerName,
                CustomerPhone = commercialQuestion.CustomerPhone,
                RequestedExecutionDate = commercialQuestion.RequestedExecutionDate,
                TaskDescription = commercialQuestion.TaskDescription
            };
        }
    }
}
