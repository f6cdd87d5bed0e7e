/*
 * Indexes items by text in a tree ordered by the given comparer and looks them up by text range. A
 * key holds one item until a second item arrives for it, then a HashSet of items. Search gathers
 * the items under every key between the search text and an upper bound set by the search type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PtxUtils
{
	public class StringSearcher<T>
	{
		private readonly TreeDictionary<string, object> index;
		private readonly SearchType type;

		public StringSearcher(SearchType type, IComparer<string> collator)
		{
			if (collator == null) throw new ArgumentNullException("collator");

			this.type = type;
			index = new TreeDictionary<string, object>(collator);
		}

		public void Add(T item, string text)
		{
			object obj;
			if (index.TryGetValue(text, out obj))
			{
				var hashSet = (obj as HashSet<T>);
				if (hashSet != null)
					hashSet.Add(item); // Add to the existing hashset
				else
				{
					// Turn a simple object into a hashset
					hashSet = new HashSet<T>();
					index[text] = hashSet;
					hashSet.Add((T)obj);
					hashSet.Add(item);
				}
			}
			else
				index.Add(text, item);
		}

		public IEnumerable<T> Search(string text)
		{
			if (string.IsNullOrEmpty(text)) return Enumerable.Empty<T>();

			// For any type but Contains the range runs from the text to itself; Contains widens
			// the upper end by appending characters to the text.
			string maximum;

			// Set maximum based upon the current search type
			if (type != SearchType.Contains) maximum = text;
			else maximum = text + "\uFFFF0";

			var results = new HashSet<T>();
			foreach (var result in index.GetRange(text, maximum))
			{
				var hash = result.Value as HashSet<T>;
				if (hash != null)
					results.UnionWith(hash);
				else
					results.Add((T)result.Value);
			}
			return results;
		}

		public void Clear()
		{
			index.Clear();
		}
	}
}
