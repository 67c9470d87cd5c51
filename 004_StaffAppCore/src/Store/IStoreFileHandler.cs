/*
 * Synchronous text-file access by name: read, write, delete, move to a corrupt folder, and list
 * the root files.
 */
using System.Collections.Generic;

namespace StaffApp.Core.Store
{
    public interface IStoreFileHandler
    {
        string ReadTextFile(string fileName);

        /// <summary>
        /// The arguments are text first, then the file name.
        /// </summary>
        void WriteTextFile(string text, string fileName);

        void DeleteFile(string fileName);

        void MoveFileToCorruptFolder(string fileName);

        List<string> ListRootFiles();
    }
}
