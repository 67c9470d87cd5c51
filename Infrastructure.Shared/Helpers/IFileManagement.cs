using System.Threading.Tasks;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// Opens a local file in the device's viewer for its type (implemented by each platform).
    /// </summary>
    public interface IFileManagement
    {
        Task<string> OpenFile(string filePath, string mimeType);
    }
}
