// Stand-in for Microsoft.AppCenter.Crashes's ErrorAttachmentLog (not served by NuGet here).
namespace Microsoft.AppCenter.Crashes
{
    /// <summary>
    /// A file sent along with an error report.
    /// </summary>
    public class ErrorAttachmentLog
    {
        public byte[] Data { get; private set; }

        public string FileName { get; private set; }

        public string ContentType { get; private set; }

        public static ErrorAttachmentLog AttachmentWithBinary(byte[] data, string filename, string contentType)
        {
            return new ErrorAttachmentLog { Data = data, FileName = filename, ContentType = contentType };
        }
    }
}
