/*
 * Holds one resource assigned to a planning, linked by numeric ids and string GUIDs, with display
 * data, status, phone details and attachments.
 */
using System.Collections.Generic;
using Infrastructure.Shared.Enums;

namespace StaffApp.Core.Store
{
    public class AssignedResource
    {
        public int Id { get; set; }
        public string ReferenceGuid { get; set; }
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
        public bool HasPhoneNumber { get; set; }
        public string MobilePhoneNumber { get; set; }
        /// <summary>
        /// HasAttachments and HasPhoneNumber are set apart from Attachments and MobilePhoneNumber,
        /// and nothing in this class keeps each flag in step with its data.
        /// </summary>
        public bool HasAttachments { get; set; }
        public List<Attachment> Attachments { get; set; }
    }
}
