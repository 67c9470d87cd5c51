/*
 * Holds a category name and whether contract filtering applies to it.
 */
namespace StaffApp.Core.Store
{
    public class Category
    {
        public string Name { get; set; }
        public bool UseContractFiltering { get; set; }
    }
}
