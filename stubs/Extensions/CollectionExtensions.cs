// Stand-in for SIL.Extensions.CollectionExtensions, outside code that this library uses but does not
// ship: only DistinctBy, which the library calls.
using System;
using System.Collections.Generic;

namespace SIL.Extensions
{
	public static class CollectionExtensions
	{
		/// <summary>
		/// The first item of each key, in the order of the source.
		/// </summary>
		public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
		{
			var seen = new HashSet<TKey>();
			foreach (var item in source)
			{
				if (seen.Add(keySelector(item)))
					yield return item;
			}
		}
	}
}
