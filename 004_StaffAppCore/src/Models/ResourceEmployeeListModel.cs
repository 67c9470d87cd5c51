/*
 * Resource list row that adds a mobile number; HasPhoneNumber is false for null, empty or
 * whitespace.
 */
namespace StaffApp.Core.Models
{
    public class ResourceEmployeeListModel : ResourceListModel
    {
        public string MobilePhoneNumber { get; set; }
        public bool HasPhoneNumber => !string.IsNullOrWhiteSpace(MobilePhoneNumber);
    }
}
