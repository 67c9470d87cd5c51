/*
 * Keeps one entity from an IStore in memory, so only the first load reads the store. Every load
 * hands back a Clone of the cached entity, so callers can change their copy without touching the
 * cache. Saving makes the passed instance the cache and passes it on to the store.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace StaffApp.Core.Store
{
    public class CachedItemStore<TEntity>: ICachedStore<TEntity>
        where TEntity : class, ICloneable
    {
        private readonly IStore<TEntity> _entityStore;
        private TEntity _cache;

        public CachedItemStore(IStore<TEntity> entityStore)
        {
            _entityStore = entityStore;
        }
        
        public void Load(Action<TEntity> callback)
        {
            if (_cache != null)
            {
                callback(Clone(_cache));
                return;
            }
            
            
            _entityStore.Load((x) =>
            {
                // Sets the cache only while it is still null, so if two loads race, the first
                // result wins and both callers get clones of it.
                Interlocked.CompareExchange(ref _cache, x, null);
                var toReturn = Clone(_cache);
                callback(toReturn);
            });
        }

        public async Task<TEntity> Load()
        {
            if (_cache != null)
            {
                return Clone(_cache);
            }

            // This path assigns without that check, so a later result replaces an earlier one.
            _cache = await _entityStore.Load();

            return Clone(_cache);
        }

        public Task SaveChanges(TEntity items)
        {
            // The cache now holds the caller's own object, not a copy, so the caller's later edits
            // to it reach the cache.
            _cache = items;

            _entityStore.SaveChangesAsync(_cache);

            // The task is already complete when returned, so awaiting it does not wait for the
            // store's save.
            return Task.CompletedTask;
        }

        public void SaveChangesAsync(TEntity items)
        {
            _cache = items;

            _entityStore.SaveChangesAsync(_cache);
        }

        /// <summary>
        /// The backing store and the cached item are both cleared, so Load reads from the store again.
        /// </summary>
        public void Delete()
        {
            _entityStore.Delete();
            _cache = null;
        }

        /// <summary>
        /// Yields null when the cache is null, for example when the store loaded nothing.
        /// </summary>
        private TEntity Clone(TEntity cache) => (TEntity)cache?.Clone();
    }
}
