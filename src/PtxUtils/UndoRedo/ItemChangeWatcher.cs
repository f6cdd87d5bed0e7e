using System;
using System.Collections.Generic;
using System.Linq;
using PtxUtils;

namespace PtxUtils.UndoRedo
{
	/// <summary>
	/// This is an abstract baseclass that can be used to detect changes in items. There is a little bit of a chicken and egg problem.
	/// To setup the item state watcher, you first create the items and pass them in. Then you process the items however you wish.
	/// Finally before exiting scope, you dispose the watcher, which creates any necessary <see cref="UndoRedoChange"/> objects.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public abstract class ItemChangeWatcher<T> : IDisposable
		where T : ICloneable, IDeepEquatable<T>
	{
		private readonly UndoRedoStack stack;
		private readonly string description;
		private readonly List<T> itemOriginalState = new List<T>();
		private readonly List<T> itemsToWatch = new List<T>();
		/// <summary>
		/// State is captured here, so the items must still be unedited when the watcher is created.
		/// </summary>
		protected ItemChangeWatcher(UndoRedoStack stack, string description, IEnumerable<T> itemsToWatch)
		{
			this.stack = stack;
			this.description = description;
			foreach (var item in itemsToWatch)
			{
				this.itemsToWatch.Add(item);
				// Clone must be deep enough that later edits leave the snapshot unchanged, or
				// DeepEquals finds no difference.
				itemOriginalState.Add((T)item.Clone());
			}
		}

		public void Dispose()
		{
			var changes = new List<UndoRedoChange>();
			for (int i = 0; i < itemsToWatch.Count; i++)
			{
				var originalState = itemOriginalState[i];
				var item = itemsToWatch[i];
				if (originalState.DeepEquals(item))
					continue;
				// The new state is cloned so edits made after Dispose do not alter the recorded
				// change.
				var change = CreateChange(originalState, (T)item.Clone());
				// CreateChange may return null to record nothing for an item.
				if (change != null)
					changes.Add(change);
			}
			// All changes go in as one entry, so one Undo reverts the whole edit. Nothing is
			// pushed when no item changed.
			if (changes.Count > 0)
				stack.AddChange(new MultiItemChange(changes.ToArray(), description));
		}

		protected abstract UndoRedoChange CreateChange(T originalState, T newState);
	}
}
