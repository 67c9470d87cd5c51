/*
 * Process-wide in-memory store of objects keyed by string, valid for one calendar day. Get
 * compares the stored day with today and, when the day has changed, clears everything and reports
 * a miss. Insert adds or overwrites an entry without checking the day. Reset starts a new day and
 * empties the store.
 */
namespace Com.Sage.AllaRix.Reusable.Caching
{
    using global::System;
    using global::System.Collections.Generic;

    public static class Cache
    {
        private static readonly Dictionary<string, object> cachedData = new Dictionary<string, object>();
        private static DateTime date = DateTime.Today;

        public static object Get(string identifier)
        {
            // A missing key and a stale day both return null, so callers cannot tell an evicted
            // entry from one that was never stored.
            if (date == DateTime.Today)
            {
                if (!cachedData.ContainsKey(identifier))
                {
                    return null;
                }
                return cachedData[identifier];
            }
            else
            {
                Reset();
                return null;
            }
        }

        public static void Insert(string identifier, object data)
        {
            if (cachedData.ContainsKey(identifier))
            {
                cachedData[identifier] = data;
            }
            else
            {
                cachedData.Add(identifier, data);
            }
        }

        public static void Reset()
        {
            date = DateTime.Today;
            cachedData?.Clear();
        }
    }
}
