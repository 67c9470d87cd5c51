/*
 * Performs the raw file operations behind the stores, all against the Personal special folder,
 * plus whole-state maintenance. Instance methods read, write, delete and list files by bare name
 * in that folder, and can move a file into its corrupt subfolder. Static helpers either delete
 * every file in the corrupt, temp logs and root folders, or pack those same three folders into an
 * in-memory zip that is offered as an App Center crash attachment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Microsoft.AppCenter.Crashes;
using Serilog;

namespace StaffApp.Core.Store
{
    public class StoreFileHandler : IStoreFileHandler
    {
        /// <summary>
        /// Names are joined to the folder with '/', so they must be bare file names; a missing file
        /// makes File.ReadAllText throw.
        /// </summary>
        public string ReadTextFile(string fileName)
        {
            //Read the file contents
            return File.ReadAllText(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/" + fileName);
        }

        /// <summary>
        /// File.WriteAllText replaces any existing file with the same name.
        /// </summary>
        public void WriteTextFile(string text, string fileName)
        {
            //Write the text to the file
            File.WriteAllText(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/" + fileName, text);
        }

        public void DeleteFile(string fileName)
        {
            //Delete the file if it exists
            var fileinfo = new FileInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/" + fileName);
            if (fileinfo.Exists)
                fileinfo.Delete();
        }

        /// <summary>
        /// Only names are returned, and only for files directly in the folder, so the contents of
        /// the corrupt subfolder are never listed.
        /// </summary>
        public List<string> ListRootFiles()
        {
            var result = new List<string>();
            var di = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            foreach (var fi in di.GetFiles())
                result.Add(fi.Name);

            return result;
        }

        /// <summary>
        /// Files are deleted but subdirectories are not, so the corrupt folder itself remains after
        /// its files are removed.
        /// </summary>
        public static void RemoveAllLocalFiles()
        {
            var rootPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var logsPath = Path.Combine(Path.GetTempPath(), "logs");
            var corruptPath = Path.Combine(rootPath, "corrupt");

            RemoveAllFilesFromDir(corruptPath);
            RemoveAllFilesFromDir(logsPath);
            RemoveAllFilesFromDir(rootPath);
        }

        public static ErrorAttachmentLog GetErrorAttachmentLog()
        {
            try
            {
                Log.Verbose("GetErrorAttachmentLog");
                // Any error while zipping yields null instead of an exception.
                return ErrorAttachmentLog.AttachmentWithBinary(ZipLocalFiles(), "state.zip", "zip");
            }
            catch (Exception e)
            {
                Log.Error(e, "error zipping state");
                return null;
            }
        }

        public void MoveFileToCorruptFolder(string fileName)
        {
            var rootPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var sourceFile = $"{rootPath}/{fileName}";

            var corruptPath = $"{rootPath}/corrupt";
            // The corrupt folder is created on demand, and a source file that no longer exists is
            // left alone without an error.
            if (!Directory.Exists(corruptPath)) Directory.CreateDirectory(corruptPath);
            var destinationFile = $"{corruptPath}/{fileName}";
            var fileinfo = new FileInfo(sourceFile);
            if (fileinfo.Exists)
                fileinfo.MoveTo(destinationFile);
        }

        public static byte[] ZipLocalFiles()
        {
            using (var zipFile = new MemoryStream())
            {
                // leaveOpen is true so that the memory stream survives disposal of the archive.
                // The archive must be disposed first so that the zip is complete before ToArray is
                // called.
                using (var archive = new ZipArchive(zipFile, ZipArchiveMode.Create, true))
                {
                    var rootPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    var logsPath = Path.Combine(Path.GetTempPath(), "logs");
                    var corruptPath = Path.Combine(rootPath, "corrupt");

                    // Entries are grouped under the documents, corrupt and logs prefixes. GetFiles
                    // is not recursive, so files in the corrupt folder are not added a second time
                    // under documents.
                    AddAllFilesOfDirectory(archive, "documents", rootPath);
                    AddAllFilesOfDirectory(archive, "corrupt", corruptPath);
                    AddAllFilesOfDirectory(archive, "logs", logsPath);
                }

                return zipFile.ToArray();
            }
        }

        private static void RemoveAllFilesFromDir(string path)
        {
            var di = new DirectoryInfo(path);
            if (!di.Exists) return;
            foreach (var fi in di.GetFiles())
                fi.Delete();
        }

        private static void AddAllFilesOfDirectory(ZipArchive archive, string folderName, string path)
        {
            var di = new DirectoryInfo(path);
            // A missing folder contributes nothing instead of failing the whole zip.
            if (!di.Exists) return;
            foreach (var fi in di.GetFiles())
            {
                using (var entry = archive.CreateEntry($"{folderName}/{fi.Name}").Open())
                using (var file = new BinaryWriter(entry))
                    file.Write(File.ReadAllBytes(fi.FullName));
            }
        }
    }
}
