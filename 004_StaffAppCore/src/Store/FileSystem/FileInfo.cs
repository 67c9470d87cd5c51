/*
 * Parses a stored file version's name, as written by SafeFileSystem, into its save timestamp and
 * its SHA-256 hash bytes.
 */
using System;
using Serilog;

namespace StaffApp.Core.Store.FileSystem
{
    public class FileInfo
    {
        public string FullFilename { get; set; }

        public DateTimeOffset DateTime { get; set; }

        public byte[] Sha256IntegrityCheck { get; set; }

        public FileInfo(string fullFilename, string filename, IFileIntegrityHelper fileIntegrityHelper)
        {
            try
            {
                FullFilename = fullFilename;
                // A name is the base name, then a timestamp, then '_' and 64 hex digits. Removing
                // the base name and splitting on '_' leaves the timestamp at index 0 and the hex
                // hash at index 1.
                var fileSystemInfo = fullFilename.Replace(filename, "").Split('_');
                DateTime = DateTimeOffset.Parse(fileSystemInfo[0]);
                Sha256IntegrityCheck = fileIntegrityHelper.ConvertHashAsStringToHash(fileSystemInfo[1]);
            }
            catch (Exception e)
            {
                // The exception is rethrown after logging, so a malformed name makes the caller's
                // read fail.
                Log.Error(e, "FileInfo");
                throw;
            }
        }
    }
}
