/*
 * Plain data holder for a document's guid, file name and URL.
 */
using Infrastructure.Shared.Helpers;

namespace StaffApp.Core.Models
{
    public class DocumentModel: IDocumentModel
    {
        public string Guid { get; set; }
        public string Filename { get; set; }
        public string Url { get; set; }
    }
}
