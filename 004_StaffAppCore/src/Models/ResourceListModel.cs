/*
 * Plain data for one resource row: image, name, attachment flag, type and guid.
 */
using Infrastructure.Shared.Enums;

namespace StaffApp.Core.Models
{
    public class ResourceListModel
    {
        public string Image { get; set; }
        public string Name { get; set; }
        public bool HasAttachments { get; set; }
        public ResourceTypeEnum Type { get; set; }
        public string ResourceGuid { get; set; }
    }
}
