using System.Collections.Generic;

namespace PtxUtils
{
	public static partial class ArrayUtils
	{
		/// <summary>
		/// True when the length items of first from firstStart equal those of second from secondStart.
		/// </summary>
		public static bool Equals<T>(T[] first, int firstStart, T[] second, int secondStart, int length)
		{
			var comparer = EqualityComparer<T>.Default;
			for (int i = 0; i < length; i++)
			{
				if (!comparer.Equals(first[firstStart + i], second[secondStart + i]))
					return false;
			}
			return true;
		}
	}
}
