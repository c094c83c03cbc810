/*
 * Memoizes per-key values from the creator; reads skip the lock because writers, under the lock,
 * swap in an enlarged copy of the dictionary instead of changing the one readers may hold.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace Newtonsoft.Json.Utilities
{
	internal class ThreadSafeStore<TKey, TValue>
	{
		private readonly object _lock = new object();
		private readonly Func<TKey, TValue> _creator;
		private Dictionary<TKey, TValue> _store;

		public ThreadSafeStore(Func<TKey, TValue> creator)
		{
			if (creator == null)
			{
				throw new ArgumentNullException("creator");
			}
			_creator = creator;
		}

		public TValue Get(TKey key)
		{
			if (_store == null)
			{
				return AddValue(key);
			}
			TValue value;
			if (!_store.TryGetValue(key, out value))
			{
				return AddValue(key);
			}
			return value;
		}

		/// <summary>
		/// The creator runs outside the lock, so concurrent misses on one key may each build a
		/// value; the first one stored is returned to both callers.
		/// </summary>
		private TValue AddValue(TKey key)
		{
			var value = _creator(key);
			lock (_lock)
			{
				if (_store == null)
				{
					_store = new Dictionary<TKey, TValue>();
					_store[key] = value;
				}
				else
				{
					TValue storedValue;
					if (_store.TryGetValue(key, out storedValue))
					{
						return storedValue;
					}
					var dictionary = new Dictionary<TKey, TValue>(_store);
					dictionary[key] = value;
					_store = dictionary;
				}
				return value;
			}
		}
	}
}
