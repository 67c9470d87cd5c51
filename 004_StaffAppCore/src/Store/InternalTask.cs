/*
 * Holds an internal task's type, referenced by GUID, and a remark.
 */
namespace StaffApp.Core.Store
{
    public class InternalTask
    {
        public string TaskTypeGuid { get; set; }
        public string Remark { get; set; }
    }
}
