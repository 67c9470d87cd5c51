/*
 * Reads, writes and deletes one object of type TEntity in a single ISafeFileSystem file named by
 * FileName. Reads go through ReadFromFileInternal and writes go through SaveChangesInternal. Each
 * of these catches and logs failures and reports them to a callback instead of throwing, so a
 * failed read or write does not throw out of Load or SaveChanges. A failed read yields
 * default(TEntity).
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using Serilog;
using StaffApp.Core.Store.FileSystem;


namespace StaffApp.Core.Store
{
    public class SafeStore<TEntity> : IStore<TEntity> where TEntity : new()
    {
        private readonly ISafeFileSystem _safeFileSystem;

        protected virtual string FileName => typeof(TEntity).Name??"";

        public SafeStore(ISafeFileSystem safeFileSystem)
        {
            _safeFileSystem = safeFileSystem;
        }

        /// <summary>
        /// When the read fails, calls back with default(TEntity), which is null for a reference
        /// type. As an async void method it returns before the read ends, so the result arrives
        /// only through callback.
        /// </summary>
        public async void Load(Action<TEntity> callback)
        {
            await ReadFromFileInternal(
                (a) =>
                {
                    callback(a);
                },
                ex =>
                {
                    callback(default(TEntity));
                });
        }

        /// <summary>
        /// Awaits the read and returns the loaded object, or default(TEntity) if reading failed. A
        /// caller cannot tell a failed read from a stored default value.
        /// </summary>
        public async System.Threading.Tasks.Task<TEntity> Load()
        {
            var result = default(TEntity);
            await ReadFromFileInternal(
                (a) =>
                {
                    result = a;
                },
                ex =>
                {
                    result = default(TEntity);
                });
            return result;
        }

        /// <summary>
        /// Starts SaveChanges without giving the caller anything to wait on. Use SaveChanges
        /// instead when later steps need the data to be written first.
        /// </summary>
        public async void SaveChangesAsync(TEntity items)
        {
            await SaveChanges(items);
        }

        /// <summary>
        /// Failures are logged and swallowed, so the returned task completes normally even when
        /// nothing was saved.
        /// </summary>
        public async System.Threading.Tasks.Task SaveChanges(TEntity items)
        {
            try
            {
                await SaveChangesInternal(items, () =>
                {
                    Log.Verbose("Data saved for {Entity}", typeof(TEntity).Name);
                },
                (ex) =>
                {
                    Log.Error(ex, "Failed to save data for {Entity}", typeof(TEntity).Name);
                });
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to save data for {Entity}", typeof(TEntity).Name);
            }
        }

        public void Delete()
        {
            _safeFileSystem.RemoveObjectFromFileSystem(FileName);
        }

        private async System.Threading.Tasks.Task ReadFromFileInternal(
            Action<TEntity> dataReadCallback,
            Action<Exception> dataReadFailedCallback)
        {
            try
            {
                var fileObject = await _safeFileSystem.GetObjectFromFile<TEntity>(FileName);
                // The separate try keeps an exception thrown by the caller's callback out of the
                // outer catch. Such an exception is therefore logged and sent to Crashes, rather
                // than treated as a failed read that would invoke the failure callback.
                try
                {
                    dataReadCallback(fileObject);
                }
                catch (Exception exception)
                {
                    Log.Error(exception, "Error executing read callback after loading {Entity}", typeof(TEntity));
                    var properties = new Dictionary<string, string>
                    {
                        { "Entity", typeof(TEntity).Name },
                    };
                    Crashes.TrackError(exception, properties);
                }
            }
            catch (Exception exception)
            {
                Log.Warning(exception, "Failed loading item from " + FileName);
                dataReadFailedCallback(exception);
            }
        }

        private async System.Threading.Tasks.Task SaveChangesInternal(
            TEntity entity,
            Action dataSavedCallback,
            Action<Exception> dataSaveFailedCallback)
        {
            try
            {
                await _safeFileSystem.SaveObjectToFile(FileName, entity);
                dataSavedCallback();
            }
            catch (Exception exception)
            {
                Log.Warning(exception, $"Error persisting {entity} to {FileName}");
                dataSaveFailedCallback(exception);
            }
        }
    }
}
