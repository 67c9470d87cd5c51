/*
 * Downloads the attachment described by a document model, asynchronously.
 */
using Infrastructure.Shared.Helpers;
using System.Threading.Tasks;

namespace StaffApp.Core.Helpers.Managers
{
    public interface IDownloadManager
    {
        Task DownloadAttachment(IDocumentModel document);
    }
}
