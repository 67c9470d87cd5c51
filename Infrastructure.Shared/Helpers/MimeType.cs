/*
 * Maps a file's extension to a MIME type, the kind of value IFileManagement.OpenFile takes
 * alongside the path.
 */
using System.Collections.Generic;
using System.IO;

namespace Infrastructure.Shared.Helpers
{
    public static class MimeType
    {
        /// <summary>
        /// Keys are lower-case and keep the leading dot, matching what GetFromFile builds. The
        /// dictionary itself compares case-sensitively, so the lowering step must stay.
        /// </summary>
        private static readonly Dictionary<string, string> Types = new Dictionary<string, string>
        {
            { ".pdf", "application/pdf" },
            { ".doc", "application/msword" },
            { ".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { ".xls", "application/vnd.ms-excel" },
            { ".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
            { ".ppt", "application/vnd.ms-powerpoint" },
            { ".pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation" },
            { ".txt", "text/plain" },
            { ".csv", "text/csv" },
            { ".htm", "text/html" },
            { ".html", "text/html" },
            { ".xml", "application/xml" },
            { ".jpg", "image/jpeg" },
            { ".jpeg", "image/jpeg" },
            { ".png", "image/png" },
            { ".gif", "image/gif" },
            { ".bmp", "image/bmp" },
            { ".zip", "application/zip" },
        };

        /// <summary>
        /// The MIME type by the file's extension; unknown ones are "application/octet-stream".
        /// </summary>
        public static string GetFromFile(string path)
        {
            // A null path becomes empty, and a path with no extension gives an empty string, so
            // both reach the fallback. For example, "Report.PDF" becomes ".pdf" and finds
            // "application/pdf".
            var extension = Path.GetExtension(path ?? string.Empty).ToLowerInvariant();
            return Types.TryGetValue(extension, out var type) ? type : "application/octet-stream";
        }
    }
}
