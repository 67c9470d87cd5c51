/*
 * Adds an upsert for list stores: Update loads the list, removes the first element whose key
 * equals the item's key, appends the item at the end and saves. Replacing A in [A,B,C] therefore
 * gives [B,C,A'].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;

namespace StaffApp.Core.Store
{
	public static class StoreExtensions
	{
		public static async Task Update<TItem, TValue>(this IStore<List<TItem>> listStore, TItem item, Func<TItem, TValue> getKey)
		{
			Log.Verbose($"Update List Store {typeof(TItem)} with item : {item}");
			var list = await listStore.Load();

			var itemToUpdate = list.FirstOrDefault(i => getKey(i).Equals(getKey(item)));
			if (itemToUpdate != null)
			{
                Log.Verbose($"Remove Item from List Store {typeof(TItem)} with item : {itemToUpdate}");
				list.Remove(itemToUpdate);
            }

			Log.Verbose($"Add item to List Store {typeof(TItem)} with item : {item}");
			list.Add(item);
			await listStore.SaveChanges(list);
		}
	}
}
