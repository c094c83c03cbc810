/*
 * Hands out one shared lock object per cache URI, so callers can lock on it around file work for
 * that address. A static dictionary guarded by SyncRoot keeps the map consistent across threads.
 */
using System;
using System.Collections.Generic;

namespace BestHTTP.Caching
{
    internal sealed class HTTPCacheFileLock
    {
        private static Dictionary<Uri, object> FileLocks = new Dictionary<Uri, object>();
        private static object SyncRoot = new object();

        internal static object Acquire(Uri uri)
        {
            lock(SyncRoot)
            {
                object obj;
                // The first call for a URI creates and stores the object; later calls return that
                // same instance until Remove or Clear drops it.
                if (!FileLocks.TryGetValue(uri, out obj))
                    FileLocks.Add(uri, obj = new object());

                return obj;
            }
        }

        internal static void Remove(Uri uri)
        {
            lock (SyncRoot)
            {
                if (FileLocks.ContainsKey(uri))
                    FileLocks.Remove(uri);
            }
        }

        internal static void Clear()
        {
            lock (SyncRoot)
            {
                FileLocks.Clear();
            }
        }
    }
}
