/*
 * Store for one entity value: it loads through a callback or a task, saves either awaited or as a
 * void call that cannot be awaited, and deletes.
 */
using System.Threading.Tasks;
using System;

namespace StaffApp.Core.Store
{
    public interface IStore<TEntity>
    {
        void Load(Action<TEntity> callback);

        Task<TEntity> Load();

        Task SaveChanges(TEntity items);

        void SaveChangesAsync(TEntity items);

        void Delete();
    }
}
