/*
 * Holds a start index and length into a text, serialized as XML attributes, with overlap tests and
 * extraction of the covered substring.
 */
using System;
using System.Xml.Serialization;

namespace PtxUtils
{
	public struct StringRange
	{
		[XmlAttribute]
		public int Index;
		[XmlAttribute]
		public int Length;

		public int End { get { return Index + Length; } }

		public StringRange(short index, short length)
		{
			Index = index;
			Length = length;
		}

		public StringRange(int index, int length)
		{
			Index = index;
			Length = length;
		}

		public bool Overlaps(StringRange range)
		{
			return Overlaps(range.Index, range.Length, Index, Length);
		}

		public static bool Overlaps(int s1, int l1, int s2, int l2)
		{
			if (s1 >= s2 + l2) return false;
			if (s2 >= s1 + l1) return false;
			// Ranges that only touch never overlap, and an empty range overlaps nothing: start 2
			// length 3 against start 5 length 1 gives false, since 5 >= 2 + 3.
			if (l2 == 0 || l1 == 0) return false;
			return true;
		}

		public string Substring(string text)
		{
			return text.Substring(Index, Length);
		}

		public override bool Equals(object obj)
		{
			return obj is StringRange && ((StringRange)obj).Index == Index && ((StringRange)obj).Length == Length;
		}

		public override int GetHashCode()
		{
			// Index and length are summed, so (1,2) and (2,1) share a hash while Equals still
			// tells them apart.
			return Index + Length;
		}

		public override string ToString()
		{
			return string.Format("StringRange({0},{1})", Index, Length);
		}
	}
}
