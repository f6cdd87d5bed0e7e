using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PtxUtils
{
	/// <summary>
	/// Collation, sorting and indexing utility for strings
	/// </summary>
	public class StringCollator : IComparer<string>
	{
		/// <summary>
		/// A collation entry that describes a fragment of a string
		/// </summary>
		private sealed class Entry
		{
			public readonly string Str;
			public readonly ushort[] Weights;

			public Entry(string str, ushort[] weights)
			{
				Str = str;
				Weights = weights;
			}

			public override string ToString()
			{
				var sb = new StringBuilder();
				sb.Append(Str).Append(" - ");
				for (var i = 0; i < Weights.Length; i++)
				{
					if (i > 0) sb.Append(", ");
					sb.Append(Weights[i]);
				}
				return sb.ToString();
			}
		}

		#region IStringCollation Members

		/// <summary>
		/// Compare two strings
		/// </summary>
		/// <param name="x">First string</param>
		/// <param name="y">Second string</param>
		/// <returns>positive, if x >  y; 0 if x == y; negative if x < y</returns>
		public int Compare(string x, string y)
		{
			var xwords = GenerateSortEntries(x);
			var ywords = GenerateSortEntries(y);

			var min = Math.Min(xwords.Count, ywords.Count);
			for (var i = 0; i < levels; i++)
			{
				for (var j = 0; j < min; j++)
				{
					var w = xwords[j].Weights[i] - ywords[j].Weights[i];
					if (w != 0) return w;
				}

				if (xwords.Count != ywords.Count) return xwords.Count - ywords.Count;
			}
			return 0;
		}

		#endregion

		private readonly int levels;
		private readonly Dictionary<string, Entry> entryMap;
		private int longestEntry;
		private string ignoreChars;
		private Entry whitespaceEntry;
		private Entry defaultEntry;

		private readonly Dictionary<string, List<Entry>> cachedWordCollation = new Dictionary<string, List<Entry>>(20000);

		public StringCollator(int levels)
		{
			if (levels <= 0) throw new ArgumentException("levels");
			this.levels = levels;
			entryMap = new Dictionary<string, Entry>();
			longestEntry = 0;
			ignoreChars = "";
			whitespaceEntry = new Entry(null, Enumerable.Repeat((ushort)1, levels).ToArray());
			defaultEntry = new Entry(null, Enumerable.Repeat((ushort)1, levels).ToArray());
		}

		public ushort[] WhitespaceWeights { set { whitespaceEntry = new Entry(null, value); } }
		public ushort[] DefaultWeights { set { defaultEntry = new Entry(null, value); } }

		/// <summary>
		/// Adds a collation entry that is used when sorting a string
		/// </summary>
		/// <param name="str">String, e.g. C</param>
		/// <param name="weights">Weights</param>
		public void AddEntry(string str, params ushort[] weights)
		{
			if (weights.Length != levels) throw new ArgumentException("Incorrect # of levels");
			if (!entryMap.ContainsKey(str))
			{
				entryMap.Add(str, new Entry(str, weights));
				if (str.Length > longestEntry) longestEntry = str.Length;
			}
		}

		public void AddIgnore(char c)
		{
			ignoreChars += c;
		}

		/// <summary>
		/// Get the indexer for a string. This takes into account the collation.
		/// For example "cat" might map to "C", while "chat" might map to "CH". 
		/// </summary>
		/// <param name="str">String to get the indexer for</param>
		/// <returns>The indexer for the string</returns>
		public string GetIndexer(string str)
		{
			str = PrepareString(str);
			if (str.Length == 0) return "";

			var length = 0;
			var firstEntry = FindBestEntry(str, ref length);

			// Find the first entry that sorts the same as this before the entry
			var firstEntry2 = firstEntry;
			foreach (var entry in entryMap.Values)
			{
				if (entry.Weights[0] == firstEntry.Weights[0] && Compare(entry.Weights, firstEntry2.Weights) < 0) firstEntry2 = entry;
			}

			return firstEntry2.Str;
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			sb.AppendLine(base.ToString());
			foreach (var entry in entryMap)
			{
				sb.AppendLine(string.Format("{0} :{1}", entry.Key, entry.Value.Weights.Aggregate("", (s, arg2) => s + " " + arg2)));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Compare two arrays
		/// </summary>
		/// <param name="x">First array</param>
		/// <param name="y">Second array</param>
		/// <returns>positive, if x >  y; 0 if x == y; negative if x < y</returns>
		private static int Compare(ushort[] x, ushort[] y)
		{
			if (x.Length < y.Length) return -1;
			if (x.Length > y.Length) return 1;
			for (var i = 0; i < x.Length; i++)
			{
				var cmp = x[i] - y[i];
				if (cmp != 0) return cmp;
			}
			return 0;
		}

		/// <summary>
		/// Generate collation entries that describe the string
		/// </summary>
		/// <param name="str">String to generate collation entries for</param>
		/// <returns>Collation entries describing the string</returns>
		private List<Entry> GenerateSortEntries(string str)
		{
			List<Entry> entries;

			if (cachedWordCollation.TryGetValue(str, out entries))
			{
				return entries;
			}

			var s = PrepareString(str);

			entries = new List<Entry>(s.Length);
			var i = 0;
			while (i < s.Length)
			{
				entries.Add(FindBestEntry(s, ref i));
			}

			cachedWordCollation.Add(str, entries);
			return entries;
		}

		private string HandleLigature(string str, char ligature, string expansion)
		{
			if (str.IndexOf(ligature) >= 0)
			{
				var s1 = ligature.ToString();
				if (!entryMap.ContainsKey(s1)) return str.Replace(s1, expansion);
			}
			return str;
		}

		private string PrepareString(string str)
		{
			// Handle only a few common ligatures
			str = HandleLigature(str, 'Æ', "AE");
			str = HandleLigature(str, 'æ', "ae");
			str = HandleLigature(str, 'Œ', "OE");
			str = HandleLigature(str, 'œ', "oe");
			str = HandleLigature(str, 'Ĳ', "IJ");
			str = HandleLigature(str, 'ĳ', "ij");
			str = HandleLigature(str, 'ß', "ss");
			str = HandleLigature(str, 'ᵫ', "ue");

			// Remove ignorable characters
			for (var i = 0; i < ignoreChars.Length; i++)
			{
				if (str.IndexOf(ignoreChars[i]) >= 0)
				{
					str = str.Replace(ignoreChars.Substring(i, 1), "");
				}
			}

			return str;
		}

		private Entry FindBestEntry(string str, ref int index)
		{
			// Always treat white space as a normal 
			if (char.IsWhiteSpace(str[index]))
			{
				index++;
				return whitespaceEntry;
			}

			Entry entry = null;

			// Find the longest substring starting at index that exists in our collation entries
			var length = Math.Min(longestEntry, str.Length - index);
			for (; length > 0; length--)
			{
				if (entryMap.TryGetValue(str.Substring(index, length), out entry)) break;
			}

			// Make up a collation entry if we didn't find one
			if (entry == null)
			{
				entry = new Entry(str.Substring(index, 1), new ushort[levels]);
				entry.Weights[0] = (ushort)Math.Min(defaultEntry.Weights[0] + str[index], ushort.MaxValue);
				for (var i = 1; i < levels; i++) entry.Weights[i] = defaultEntry.Weights[i];
				index++;
				return entry;
			}

			index += length;
			return entry;
		}
	}
}
