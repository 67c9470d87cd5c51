/*
 * Describes one HR document by file name, URL and document type; GetHrDocuments returns a sequence
 * of these.
 */
namespace StaffApp.Core.Services.Contract
{
    public class HrDocument
    {
        public string FileName { get; set; }
        public string Url { get; set; }
        public Infrastructure.Shared.Enums.HrDocumentType DocumentType { get; set; }
    }
}
