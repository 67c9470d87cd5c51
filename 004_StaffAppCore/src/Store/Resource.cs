/*
 * Describes one resource of a given ResourceTypeEnum type, with its name, image URL and initials.
 */
using Infrastructure.Shared.Enums;

namespace StaffApp.Core.Store
{
    public class Resource
    {
        public string ReferenceGuid { get; set; }
        public ResourceTypeEnum Type { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public string Initials { get; set; }
    }
}
