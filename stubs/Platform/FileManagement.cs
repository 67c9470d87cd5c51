// Stand-in for 003's DeviceSpecific/OpenFileImplementation (IFileManagement): opens a downloaded file in the
// phone's viewer for its type, which on this phone is a notice of what would open. Like 003, it answers the
// file's path.
using System.Threading.Tasks;
using Infrastructure.Shared.Helpers;

namespace Headless
{
    public class FileManagement : IFileManagement
    {
        private readonly HeadlessPlatform platform;

        public FileManagement(HeadlessPlatform platform)
        {
            this.platform = platform;
        }

        public Task<string> OpenFile(string filePath, string mimeType)
        {
            platform.Notify($"The viewer for {mimeType} would open {filePath}");
            return Task.FromResult(filePath);
        }
    }
}
