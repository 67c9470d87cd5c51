/*
 * Describes an HR document by file name, URL and document type, and implements the shared document
 * model interface.
 */
using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Helpers;

namespace StaffApp.Core.Store
{
    public class HrDocument : IDocumentModel
    {
        public string Filename { get; set; }
        public string Url { get; set; }
        public HrDocumentType DocumentType { get; set; }
    }
}
