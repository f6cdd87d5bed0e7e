using System;
using System.Collections.Generic;

namespace PtxUtils
{
	/// <summary>
	/// Finds the differences between two sequences: a shortest edit script, from a longest
	/// common subsequence.
	/// </summary>
	public static class DiffEngine
	{
		/// <summary>
		/// One difference: at StartA in the first sequence, deletedA items give way to the
		/// insertedB items that stand at StartB in the second.
		/// </summary>
		public sealed class Item
		{
			public readonly int StartA;
			public readonly int StartB;
			public readonly int deletedA;
			public readonly int insertedB;

			public Item(int startA, int startB, int deletedA, int insertedB)
			{
				StartA = startA;
				StartB = startB;
				this.deletedA = deletedA;
				this.insertedB = insertedB;
			}
		}

		/// <summary>
		/// Returns the differences between a and b in order of position, each a maximal run
		/// (an empty list when they are identical).
		/// </summary>
		public static List<Item> Diff<T>(IList<T> a, IList<T> b)
		{
			var comparer = EqualityComparer<T>.Default;
			int n = a.Count, m = b.Count;

			// lcs[i, j] is the length of a longest common subsequence of a[i..] and b[j..]
			var lcs = new int[n + 1, m + 1];
			for (var i = n - 1; i >= 0; i--)
				for (var j = m - 1; j >= 0; j--)
					lcs[i, j] = comparer.Equals(a[i], b[j]) ? lcs[i + 1, j + 1] + 1 : Math.Max(lcs[i + 1, j], lcs[i, j + 1]);

			var items = new List<Item>();
			int x = 0, y = 0;
			while (x < n || y < m)
			{
				if (x < n && y < m && comparer.Equals(a[x], b[y]))
				{
					x++;
					y++;
					continue;
				}

				// Gather the run of deletions and insertions up to the next common item
				int startA = x, startB = y;
				while ((x < n || y < m) && !(x < n && y < m && comparer.Equals(a[x], b[y])))
				{
					if (y < m && (x == n || lcs[x, y + 1] >= lcs[x + 1, y]))
						y++;
					else
						x++;
				}
				items.Add(new Item(startA, startB, x - startA, y - startB));
			}
			return items;
		}
	}
}
