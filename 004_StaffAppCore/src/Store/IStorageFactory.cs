/*
 * Hands out per-entity stores for single items or lists, optionally cached, and can delete one
 * store type or reset all stores.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace StaffApp.Core.Store
{

    public interface IStorageFactory
    {
        IStore<TEntity> GetItemStore<TEntity>(bool cached = false);

        IStore<List<TEntity>> GetListStore<TEntity>(bool cached = false);

        void DeleteItemStore<TEntity>();

        void DeleteListStore<TEntity>();

        Task ResetAllStores();
    }
}
