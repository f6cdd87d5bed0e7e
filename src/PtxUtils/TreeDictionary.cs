using System;
using System.Collections.Generic;
using System.Linq;

namespace PtxUtils
{
	/// <summary>
	/// A dictionary kept in the order of the comparer given to its constructor, which can list
	/// the entries in a range of keys.
	/// </summary>
	public sealed class TreeDictionary<TKey, TValue>
	{
		private readonly IComparer<TKey> comparer;
		private readonly SortedSet<KeyValuePair<TKey, TValue>> entries;

		public TreeDictionary(IComparer<TKey> comparer)
		{
			this.comparer = comparer;
			entries = new SortedSet<KeyValuePair<TKey, TValue>>(
				Comparer<KeyValuePair<TKey, TValue>>.Create((x, y) => comparer.Compare(x.Key, y.Key)));
		}

		public TValue this[TKey key]
		{
			get
			{
				TValue value;
				if (!TryGetValue(key, out value))
					throw new KeyNotFoundException();
				return value;
			}
			set
			{
				var entry = new KeyValuePair<TKey, TValue>(key, value);
				entries.Remove(entry);
				entries.Add(entry);
			}
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			KeyValuePair<TKey, TValue> entry;
			var found = entries.TryGetValue(new KeyValuePair<TKey, TValue>(key, default(TValue)), out entry);
			value = entry.Value;
			return found;
		}

		public void Add(TKey key, TValue value)
		{
			if (!entries.Add(new KeyValuePair<TKey, TValue>(key, value)))
				throw new ArgumentException("An item with the same key has already been added.");
		}

		public void Clear()
		{
			entries.Clear();
		}

		/// <summary>
		/// Gets the entries whose keys lie from <paramref name="from"/> to <paramref name="to"/>
		/// (both included), in key order.
		/// </summary>
		public IEnumerable<KeyValuePair<TKey, TValue>> GetRange(TKey from, TKey to)
		{
			if (comparer.Compare(from, to) > 0)
				return Enumerable.Empty<KeyValuePair<TKey, TValue>>();
			return entries.GetViewBetween(new KeyValuePair<TKey, TValue>(from, default(TValue)),
				new KeyValuePair<TKey, TValue>(to, default(TValue)));
		}
	}
}
