/*
 * Stores objects as JSON in versioned files, each named with the base name, a UTC save timestamp
 * and a SHA-256 hash of its content. A static semaphore shared by every instance lets only one
 * read, save or remove run at a time. A read walks the versions newest first and moves any whose
 * content fails the hash check to the corrupt folder. It then deserializes the first valid version
 * and deletes all the others. A save writes a new version and then runs that same read internally
 * to prune older versions, and a remove deletes every version.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;

namespace StaffApp.Core.Store.FileSystem
{
    public class SafeFileSystem : ISafeFileSystem
    {
        #region singleton async lock implementation

        private readonly IStoreFileHandler _localFileSystem;
        private readonly IFileIntegrityHelper _fileIntegrityHelper;

        /// <summary>
        /// Because the semaphore is static, all instances share one lock, and a count of 1 makes it
        /// a mutex that cannot be re-entered.
        /// </summary>
        static readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        #endregion

        public SafeFileSystem(IStoreFileHandler localFileSystem, IFileIntegrityHelper fileIntegrityHelper)
        {
            _localFileSystem = localFileSystem;
            _fileIntegrityHelper = fileIntegrityHelper;
        }

        public async Task<T> GetObjectFromFile<T>(string filename) where T : new()
        {
            try
            {
                //no parallel readings and writings
                await _semaphoreSlim.WaitAsync();

                return await GetObjectFromFileInternal<T>(filename);
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        private async Task<T> GetObjectFromFileInternal<T>(string filename) where T : new()
        {
            // Every root file whose name starts with the base name is parsed here, before any
            // content is read.
            var orderedVersions = GetAllPossibleFileVersions(filename).Select(fullFilename => new FileInfo(fullFilename, filename, _fileIntegrityHelper)).ToArray();
            //get newest version of file
            foreach (var fileInfo in orderedVersions.OrderByDescending(file => file.DateTime))
            {
                //load file content
                var serialized = _localFileSystem.ReadTextFile(fileInfo.FullFilename);

                //check for file corruption and return object if valid
                if (!_fileIntegrityHelper.IntegrityCheck(serialized, fileInfo.Sha256IntegrityCheck))
                {
                    Log.Information("Corrupt file " + fileInfo.FullFilename + " ignored");
                    _localFileSystem.MoveFileToCorruptFolder(fileInfo.FullFilename);
                }
                else
                {
                    //device must have copied files from another device, so we should stick to one version and cleaning up the rest. this should not happen anymore
                    var filesToRemove = orderedVersions.Where(a => a.FullFilename != fileInfo.FullFilename).Select(a => a.FullFilename).ToList();
                    // The files removed include versions older than the valid one and any that
                    // were already moved to the corrupt folder; DeleteFile skips those because
                    // they no longer exist in the root.
                    RemoveFiles(filesToRemove);

                    return JsonConvert.DeserializeObject<T>(serialized);
                }
            }

            //no valid file versions found, return empty object
            return new T();
        }

        public async Task SaveObjectToFile<T>(string filename, T objectToSave) where T : new()
        {
            try
            {
                //no parallel readings and writings
                await _semaphoreSlim.WaitAsync();

                var serializedObjectToSave = JsonConvert.SerializeObject(objectToSave, Formatting.Indented);
                // The timestamp uses fixed separators and milliseconds so that FileInfo can parse
                // it back and versions can be ordered. The hash covers the exact serialized text
                // that will later be read and checked.
                var filenameWithDateAndIntegrityCheck = $"{filename}{DateTime.UtcNow:yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'}_{_fileIntegrityHelper.CreateIntegrityCheck(serializedObjectToSave)}";
                //save file and set last used version to true
                _localFileSystem.WriteTextFile(serializedObjectToSave, filenameWithDateAndIntegrityCheck);

                //cleanup older versions
                var cleanedupEntity = GetObjectFromFileInternal<T>(filename);
                // This calls the internal read rather than GetObjectFromFile because the semaphore
                // is already held, and waiting on it again would never return. The internal method
                // contains no await, so its task is already complete and Result does not block.
                _ = cleanedupEntity.Result;
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        public async Task RemoveObjectFromFileSystem(string filename)
        {
            try
            {
                //no parallel readings and writings
                await _semaphoreSlim.WaitAsync();
                // Valid and corrupt versions alike are matched here by name alone, since no
                // content is read.
                var filesToRemove = GetAllPossibleFileVersions(filename);
                RemoveFiles(filesToRemove);
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        private void RemoveFiles(System.Collections.Generic.IEnumerable<string> filenames)
        {
            foreach (var f in filenames)
            {
                try
                {
                    // A failed deletion is logged and skipped, so the remaining files are still
                    // attempted.
                    _localFileSystem.DeleteFile(f);
                }
                catch (Exception e)
                {
                    Log.Warning(e, "Error deleting " + f + " failed");
                }
            }
        }

        private System.Collections.Generic.List<string> GetAllPossibleFileVersions(string filename)
        {
            return _localFileSystem.ListRootFiles().Where((fileName) => fileName.StartsWith(filename)).ToList();
        }
    }
}
