using System;
using System.Linq;

namespace PtxUtils
{
	/// <summary>
	/// Handy method(s) to work with arrays as objects representing values.
	/// </summary>
	public static partial class ArrayUtils
	{
		/// <summary />
		public static bool Equals<T>(T[] first, T[] second)
		{
			if (first == null)
				throw new ArgumentNullException("first");
			if (second == null)
				throw new ArgumentNullException("second");
			// Lengths are compared first, then every element from index 0 through the full length.
			return (first.Length == second.Length && Equals(first, 0, second, 0, first.Length));
		}

		/// <summary>
		/// Optimized method for byte arrays, about 5X faster.
		/// </summary>
		public static unsafe bool Equals(byte[] a1, byte[] a2)
		{
			// Two references to the same array, or two nulls, return true. If only one is null,
			// reading Length throws.
			if (ReferenceEquals(a1, a2))
				return true;
			int length = a1.Length;
			if (length != a2.Length)
				return false;
			// fixed pins both arrays so the garbage collector cannot move them while raw pointers
			// are in use. For empty arrays neither loop dereferences.
			fixed (byte* p1 = a1, p2 = a2)
			{
				// Compare 4 bytes at a time - on most architectures, this significantly speeds up the comparison
				// we won't overrun the array since both arrays are same length and if enough bytes to compare int,
				// there are enough bytes to read int.
				byte* ptr1 = p1;
				byte* ptr2 = p2;
				while (length >= 4)
				{
					// Four bytes are read as one int, possibly unaligned. Equal ints mean equal
					// bytes whatever the byte order.
					if (*(int*)ptr1 != *(int*)ptr2)
						return false;
					ptr1 += 4;
					ptr2 += 4;
					length -= 4;
				}

				// Compare remaining bytes, 1 at a time
				while (length > 0)
				{
					if (*ptr1 != *ptr2)
						return false;
					++ptr1;
					++ptr2;
					--length;
				}
				return true;
			}
		}

		/// <summary>
		/// Efficiently calculates a hash code based on the content of array.
		/// </summary>
		public static unsafe int CalculateHashCode(this byte[] data)
		{
			const int initialHash = 352654597; // Prime number
			int hash = initialHash;
			fixed (byte* p = data)
			{
				var length = data.Length;
				var ptr = p;
				while (length >= 4)
				{
					// Reading ints makes the hash depend on platform byte order, and each shift
					// drops high bits. An empty array hashes to the initial value.
					hash = ((hash << 11) ^ *(int*)ptr);
					ptr += 4;
					length -= 4;
				}
				while (length > 0)
				{
					hash = ((hash << 3) ^ *ptr);
					ptr ++;
					length -= 1;
				}
			}
			return hash;
		}

		/// <summary />
		public static T[] Concat<T>(params T[][] arrays)
		{
			// The total is summed first so only one allocation is made. A null inner array throws.
			T[] result = new T[arrays.Sum(a => a.Length)];
			int offset = 0;
			for (int x = 0; x < arrays.Length; x++)
			{
				T[] arr = arrays[x];
				Array.Copy(arr, 0, result, offset, arr.Length);
				offset += arr.Length;
			}
			return result;
		}

		/// <summary />
		public static T[] Concat<T>(T[] array, T itemToAppend)
		{
			T[] result = new T[array.Length + 1];
			Array.Copy(array, 0, result, 0, array.Length);
			// E.g. [1,2] with 3 gives [1,2,3]; an empty array gives a single-element result.
			result[result.Length - 1] = itemToAppend;
			return result;
		}

		/// <summary>
		/// Returns an array of length neededLength with values copied from another array.
		/// If arr is length array.Length, array is returned. After that restriction,
		/// neededLength can exceed, equal, or be less than array.Length.
		/// </summary>
		public static T[] EnsureLength<T>(this T[] array, int neededLength)
		{
			// On equal length the same instance is returned, not a copy. Otherwise the result is
			// truncated or padded with default(T): [1,2,3] to 2 gives [1,2], to 5 gives
			// [1,2,3,0,0].
			if (array.Length == neededLength)
				return array;
			var result = new T[neededLength];
			Array.Copy(array, result, Math.Min(array.Length, neededLength));
			return result;
		}

		/// <summary>
		/// Return a portion of the input array as a separate array.
		/// </summary>
		/// <exception cref="ArgumentNullException">
		/// array is null.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		///	startIndex is less than 0.
		///	length is out of range.
		/// </exception>
		public static T[] SubArray<T>(this T[] array, int startIndex, int length)
		{
			if (startIndex < 0)
				throw new ArgumentOutOfRangeException("startIndex");
			// For 5 elements, start 2 and length 3 is accepted, while start 2 and length 4 throws.
			if (startIndex + length > array.Length)
				throw new ArgumentOutOfRangeException("length");
			var result = new T[length];
			Array.Copy(array, startIndex, result, 0, length);
			return result;
		}
	}
}
