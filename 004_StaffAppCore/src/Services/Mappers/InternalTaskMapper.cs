/*
 * Builds a contract InternalTask from a store one by copying only its remark and task type guid; a
 * null input maps to null.
 */
namespace StaffApp.Core.Services.Mappers
{
    using Contract;

    public static class InternalTaskMapper
    {
        public static InternalTask MapToContract(this Store.InternalTask internalTask)
        {
            if (internalTask == null)
            {
                return null;
            }

            return new InternalTask
            {
                Remark = internalTask.Remark,
                TaskTypeGuid = internalTask.TaskTypeGuid
            };
        }
    }
}
