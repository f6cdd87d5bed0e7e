/*
 * Holds objects through weak references, so membership does not keep an item alive. Dead
 * references stay in Count until CleanUpReferences drops them, while enumeration and CopyTo yield
 * only live targets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PtxUtils
{
	public sealed class WeakSet<T> : ICollection<T> where T : class
	{
		private readonly HashSet<WeakReference> items = new HashSet<WeakReference>();

		public void CleanUpReferences()
		{
			// ToList snapshots the dead entries first, because removing from the HashSet while
			// enumerating it would throw.
			foreach (var weak in items.Where(weak => !weak.IsAlive).ToList())
			{
				items.Remove(weak);
			}
		}

		public void Add(T item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			// Each call wraps a fresh WeakReference, which compares by reference, so adding the
			// same object twice stores two entries.
			items.Add(new WeakReference(item));
		}

		public void Clear()
		{
			items.Clear();
		}

		public bool Contains(T item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			return items.Select(weak => (T) weak.Target).Any(strong => ReferenceEquals(strong, item) || item.Equals(strong));
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			foreach (var target in this)
				array[arrayIndex++] = target;
		}

		/// <summary>
		/// Only the last matching entry is removed, so an object added twice still leaves one entry
		/// behind.
		/// </summary>
		public bool Remove(T item)
		{
			WeakReference removed = null;

			foreach (var weak in items)
			{
				var target = (T) weak.Target;
				if (ReferenceEquals(target, item) || item.Equals(target))
				{
					removed = weak;
				}
			}

			if (removed != null)
			{
				items.Remove(removed);
				return true;
			}

			return false;
		}

		public int Count
		{
			get { return items.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public IEnumerator<T> GetEnumerator()
		{
			return items.Select(weak => (T) weak.Target).Where(target => target != null).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
