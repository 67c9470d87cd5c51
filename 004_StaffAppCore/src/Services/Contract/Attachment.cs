/*
 * Data record linking a file name and URL to a planning and to a resource of a given type, with no
 * behavior.
 */
using Infrastructure.Shared.Enums;

namespace StaffApp.Core.Services.Contract
{
    public class Attachment
    {
        public virtual int Id { get; set; }
        public virtual string ReferenceGuid { get; set; }
        public int PlanningId { get; set; }
        public string PlanningGuid { get; set; }

        public string Filename { get; set; }
        public string Url { get; set; }

        public string ResourceGuid { get; set; }
        public ResourceTypeEnum ResourceType { get; set; }
    }
}
