/*
 * Immutable pair of cache cleanup limits, an age and a byte size, set once in the constructor and
 * read through private-setter properties.
 */
using System;

namespace BestHTTP.Caching
{
    /// <summary>
    /// Local cache maintenance parameters.
    /// </summary>
    public sealed class HTTPCacheMaintananceParams
    {
        /// <summary>
        /// Remove cache entities older than this parameter.
        /// </summary>
        public TimeSpan DeleteOlder { get; private set; }

        /// <summary>
        /// Cache size threshold in bytes. If the cache size is larger than this value, LRU sorted items will be removed util the cache size falls bellow this threshold.
        /// </summary>
        public ulong MaxCacheSize { get; private set; }
            
        /// <summary>
        /// Constructor to create a new object.
        /// </summary>
        public HTTPCacheMaintananceParams(TimeSpan deleteOlder, ulong maxCacheSize)
        {
            // Both values are stored as given, with no range checks. For example,
            // TimeSpan.FromDays(7) with 52428800 asks for entities older than a week to go and the
            // cache to stay under 50 MiB.
            this.DeleteOlder = deleteOlder;
            this.MaxCacheSize = maxCacheSize;
        }
    }
}
