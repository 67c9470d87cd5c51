/*
 * Data record for a resource attached to a planning, with identity, type, display, status and
 * contact fields; it holds no logic.
 */
using Infrastructure.Shared.Enums;

namespace StaffApp.Core.Services.Contract
{
    public class AssignedResource
    {
        /// <summary>
        /// Only Id and ReferenceGuid are virtual, so a subclass can override these two and no other
        /// property.
        /// </summary>
        public virtual int Id { get; set; }
        public virtual string ReferenceGuid { get; set; }
        public string ResourceGuid { get; set; }
        public string PlanningGuid { get; set; }
        public int PlanningId { get; set; }
        public ResourceTypeEnum Type { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public bool IsMainResource { get; set; }
        public PlanningTaskDisplayStatusEnum Status { get; set; }
        public string StatusText { get; set; }
        public string Initials { get; set; }
        public string MobilePhoneNumber { get; set; }
    }
}
