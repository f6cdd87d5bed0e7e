using System;
using System.Collections.Generic;

namespace PtxUtils
{
	/// <summary>
	/// A wrapper around a weak reference that maintains a short list of the most recently used objects with strong references
	/// and a reverse dictionary of all objects with weak references.
	///
	/// Re-entrant behavior: generating a value may cause a re-entrant call to Get. A re-entrant Get for the key whose
	/// value is currently being generated throws an InvalidOperationException.
	/// </summary>
	/// <typeparam name="TKey"></typeparam>
	/// <typeparam name="TValue"></typeparam>
	public sealed class WeakMRUCache<TKey, TValue> where TValue : class
	{
		/// <summary>
		/// Number of entries held strongly in the MRU list. Zero or less keeps nothing strongly, so
		/// values live only while someone else references them.
		/// </summary>
		private readonly int size;
		// Boxed, so that null marks that no value is being made, whatever the key type.
		private object currentlyActiveKey;

		private readonly List<KeyValuePair<TKey, TValue>> strong = new List<KeyValuePair<TKey, TValue>>();

		private readonly Dictionary<TKey, WeakReference> weak = new Dictionary<TKey, WeakReference>();

		private readonly object syncHandle = new object();

		/// <summary>
		/// Constructing an cache using a weak reference to the Value.
		/// </summary>
		/// <param name="size"></param>
		public WeakMRUCache(int size)
		{
			this.size = size;
		}

		public TValue Get(TKey key, Func<TKey, TValue> func)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			lock (syncHandle)
			{
				// The lock is re-entrant on the same thread, so a Get made from inside func
				// reaches this check instead of deadlocking. Other threads wait on the lock.
				if (Equals(currentlyActiveKey, key))
				{
					throw new InvalidOperationException(string.Format("Reentrant Get for key {0}", key));
				}

				// Try the strong cache
				for (int i = 0; i < strong.Count; i++)
				{
					KeyValuePair<TKey, TValue> p = strong[i];
					// Keys are matched with Equals, so the key type must override Equals (and
					// GetHashCode for the weak dictionary).
					if (p.Key.Equals(key)) // strategy 1: make object key support overriding Equals
					{
						if (i > 0)
						{
							// promote this entry to the front of the MRU list
							strong.RemoveAt(i);
							strong.Insert(0, p);
						}

						return p.Value;
					}
				}

				// Try the weak cache
				TValue value = null;
				// A value found only in the weak map is returned without being put back into the
				// strong MRU list.
				CheckWeakCache(key, ref value);

				// Create the value
				if (value == null && func != null)
				{
					try
					{
						currentlyActiveKey = key;

						// func runs while the lock is held, so every other caller waits until
						// generation finishes. If func is null and nothing is cached, null is
						// returned.
						value = func.Invoke(key);

						// The value may have been added while it was being generated (e.g. by a re-entrant call).
						// If so, use that one instead of the value we created.
						if (!CheckWeakCache(key, ref value))
						{
							// Dictionary.Add throws on a duplicate key. CheckWeakCache has already
							// removed any dead entry for this key, so only a live entry could
							// clash.
							Add(key, value);
						}
					}
					finally
					{
						currentlyActiveKey = null;
					}
				}

				return value;
			}
		}

		public void Add(TKey key, TValue value)
		{
			lock (syncHandle)
			{
				weak.Add(key, new WeakReference(value));
				if (size > 0)
				{
					strong.Insert(0, new KeyValuePair<TKey, TValue>(key, value));

					// With size 3, inserting a fourth entry drops the one at index 3, the least
					// recently used. It stays reachable through the weak map while alive.
					if (strong.Count > size)
					{
						strong.RemoveRange(size, strong.Count - size);
					}
				}
			}
		}

		/// <summary>
		/// Gets all key-values pairs which are still alive among the weakly held objects. The cache stays locked
		/// while the entries are being enumerated.
		///
		/// Usage:
		/// 	foreach(var kvp in Entries)
		///		{
		///			.
		///			.
		///			.
		///		}
		/// </summary>
		public IEnumerable<KeyValuePair<TKey, TValue>> Entries
		{
			// The lock is held across yields until enumeration ends or the enumerator is disposed,
			// so consume this with foreach.
			get
			{
				lock (syncHandle)
				{
					foreach (KeyValuePair<TKey, WeakReference> p in weak)
					{
						object target = p.Value.Target;
						if (target != null)
						{
							yield return new KeyValuePair<TKey, TValue>(p.Key, target as TValue);
						}
					}
				}
			}
		}

		public void RemoveKey(TKey key)
		{
			if (key == null)
			{
				return;
			}

			lock (syncHandle)
			{
				foreach (KeyValuePair<TKey, TValue> p in strong)
				{
					if (p.Key.Equals(key)) // strategy 1: make object key support overriding Equals
					{
						strong.Remove(p);
						break;
					}
				}
				// The weak entry is removed whether or not the key was in the strong list.
				weak.Remove(key);
			}
		}

		public void Clear()
		{
			lock (syncHandle)
			{
				strong.Clear();
				weak.Clear();
			}
		}

		/// <summary>
		/// Must not be called without a lock
		/// </summary>
		/// <returns></returns>
		private bool CheckWeakCache(TKey key, ref TValue value)
		{
			// Returns true only for a live target. Dead entries are pruned here so a later Add for
			// the same key does not throw.
			if (!weak.TryGetValue(key, out WeakReference weakReference))
			{
				// Not in the weak cache
				return false;
			}

			object o = weakReference.Target;
			if (o == null)
			{
				// Weak reference is dead
				weak.Remove(key);
			}
			else
			{
				// We have the value
				value = (TValue)o;
				return true;
			}

			return false;
		}
	}
}
