/*
 * Persists a whole List<TEntity> through SafeStore under the item type's name plus "List". For
 * example, a list of Planning is stored in PlanningList, separate from the file named Planning
 * used by SafeStore<Planning>.
 */
using System.Collections.Generic;
using StaffApp.Core.Store.FileSystem;

namespace StaffApp.Core.Store
{
    public class SafeListStore<TEntity> : SafeStore<List<TEntity>>
    {
        protected override string FileName => typeof(TEntity).Name + "List";

        public SafeListStore(ISafeFileSystem safeFileSystem) : base(safeFileSystem)
        {

        }
    }
}
