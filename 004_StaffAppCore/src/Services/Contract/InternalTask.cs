/*
 * Task type GUID and remark that AddInternalTask posts as JSON.
 */
using Infrastructure.Shared.Enums;

namespace StaffApp.Core.Services.Contract
{
    public class InternalTask
    {
        public string TaskTypeGuid { get; set; }
        public string Remark { get; set; }
    }
}
