/*
 * Keeps at most MaxSize items, sorted from greatest to least; once full, AddIfBetter drops the
 * last item only when a newcomer compares greater.
 */
using System;
using System.Linq;
using System.Collections.Generic;


namespace PtxUtils
{
	public class BestItemsSorter<T> where T : IComparable<T>
	{
		public int MaxSize { get; private set; }
		public List<T> BestItems { get; private set; }

		public BestItemsSorter(int maxSize)
		{
			MaxSize = maxSize;
			BestItems = new List<T>(maxSize);
		}

		public void AddIfBetter(T item)
		{
			if (BestItems.Count < MaxSize)
			{
				AddInOrder(item);
			}
			else
			{
				if (BetterThanWorst(item))
				{
					BestItems.RemoveAt(MaxSize - 1);
					// After removal Count is MaxSize - 1, so this call only inserts in order.
					AddIfBetter(item);
				}
			}
		}

		bool BetterThanWorst(T item)
		{
			return item.CompareTo(BestItems[MaxSize - 1]) > 0;
		}

		void AddInOrder(T item)
		{
			if (BestItems.Count > 0)
			{
				for (int i = 0; i < BestItems.Count; i++)
				{
					// Strict comparison places an equal item after its existing equals.
					if (item.CompareTo(BestItems[i]) > 0)
					{
						BestItems.Insert(i, item);
						return;
					}
				}
			}


			BestItems.Add(item);
		}
	}
}
