/*
 * Keeps an in-memory copy of a list loaded from a wrapped IStore and hands callers a new list of
 * cloned elements, not the cached list itself. Save and delete calls set or clear the cache first
 * and then pass on to the wrapped store.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;

namespace StaffApp.Core.Store
{
    public class CachedListStore<TEntity> : ICachedStore<List<TEntity>> where TEntity:ICloneable
    {
        private List<TEntity> _cache;
        private readonly IStore<List<TEntity>> _entityStore;

        public CachedListStore(IStore<List<TEntity>> entityStore)
        {
            _entityStore = entityStore;
        }

        public void Load(Action<List<TEntity>> callback)
        {
            // When a cached list already exists, the callback runs twice: once now with a copy of
            // the cache and again after the store load finishes.
            if (_cache != null) callback(Clone(_cache));

            _entityStore.Load(x =>
            {
                Interlocked.CompareExchange(ref _cache, x, null);

                _cache = x;
                callback(Clone(_cache));
            });
        }
        public async Task<List<TEntity>> Load()
        {
            if (_cache != null) return Clone(_cache);

            _cache = await _entityStore.Load();

            return Clone(_cache);
        }

        public Task SaveChanges(List<TEntity> items)
        {
            _cache = items;
            _entityStore.SaveChangesAsync(_cache);
            return Task.CompletedTask;
        }
        public void SaveChangesAsync(List<TEntity> items)
        {
            _cache = items;
            _entityStore.SaveChangesAsync(_cache);
        }
        public void Delete()
        {
            _cache = null;
            _entityStore.Delete();
        }

        private List<TEntity> Clone(List<TEntity> cache)
        {
            // A null cache yields an empty list rather than null.
            if (cache != null) return new List<TEntity>(cache.Select(x => (TEntity)x.Clone()));
            return new List<TEntity>();
        }
    }

}
