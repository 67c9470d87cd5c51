/*
 * Describes one file attached to a planning for a resource: its filename and Url, plus the numeric
 * ids and GUIDs of the planning and resource it belongs to.
 */
using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Helpers;

namespace StaffApp.Core.Store
{
    public class Attachment : IDocumentModel
    {
        public int Id { get; set; }
        public string ReferenceGuid { get; set; }
        public int PlanningId { get; set; }
        public string PlanningGuid { get; set; }
        public string Filename { get ; set ; }
        public string Url { get; set; }
        public string ResourceGuid { get; set; }
        public ResourceTypeEnum ResourceType { get; set; }
    }
}
