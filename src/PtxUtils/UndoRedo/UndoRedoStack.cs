using System;
using System.Collections.Generic;

namespace PtxUtils.UndoRedo
{
	/// <summary>
	/// This class provides a generic implementation of an undo/redo stack for a program.
	/// The stack is independent of application logic, hence the Change class passed to the stack needs to know how to undo and redo itself.
	/// There is no limit to the size of the undo list.
	/// </summary>
	public sealed class UndoRedoStack
	{
		private readonly Stack<UndoRedoChange> undoStack = new Stack<UndoRedoChange>();

		private readonly Stack<UndoRedoChange> redoStack = new Stack<UndoRedoChange>();

		/// <summary>
		/// Raised whenever the stack changes, ie when out CanUndo and CanRedo change
		/// </summary>
		public event Action Modified;

		public delegate void ChangeUndoneRedoneDelegate(UndoRedoChange change);

		public event ChangeUndoneRedoneDelegate ChangeUndone;
		public event ChangeUndoneRedoneDelegate ChangeRedone;

		/// <summary>
		/// return true if the state can be rewound
		/// </summary>
		public bool CanUndo => undoStack.Count > 0;

		/// <summary>
		/// return true if there is an undone change that can be redone
		/// </summary>
		public bool CanRedo => redoStack.Count > 0;

		/// <summary>
		/// A description of the current undo item, or "" if none.
		/// </summary>
		public string UndoDescription => CanUndo ? undoStack.Peek().Description : "";

		/// <summary>
		/// A description of the current redo item, or "" if none.
		/// </summary>
		public string RedoDescription => CanRedo ? redoStack.Peek().Description : "";

		/// <summary>
		/// Adds a new change to the top of the stack and clears out the redo stack since it now contains
		/// actions that can no longer be undone.
		/// </summary>
		public void AddChange(UndoRedoChange change)
		{
			if (change == null)
				throw new ArgumentNullException(nameof(change));
			// Rejects a change that is already stored, so one instance can never sit in both
			// stacks. Contains uses the change's Equals.
			if (undoStack.Contains(change) || redoStack.Contains(change))
				throw new ArgumentException("The specified change is already on the undo/redo stack", nameof(change));

			undoStack.Push(change);
			// A new change starts a fresh history, so undone changes can no longer be redone.
			redoStack.Clear();

			OnModified();
		}

		/// <summary>
		/// Undo the last change made
		/// </summary>
		public void Undo()
		{
			if (!CanUndo)
				return;

			UndoRedoChange change = undoStack.Pop();
			change.Undo();
			// The change moves to the redo stack only after its Undo returns.
			redoStack.Push(change);

			// Modified fires before ChangeUndone, so its handlers already see the updated CanUndo
			// and CanRedo.
			OnModified();
			if (ChangeUndone != null)
				ChangeUndone(change);
		}

		/// <summary>
		/// Redo the last change undone
		/// </summary>
		public void Redo()
		{
			if (!CanRedo)
				return;

			UndoRedoChange change = redoStack.Pop();
			change.Redo();
			undoStack.Push(change);

			// Modified fires before ChangeRedone, matching the order used in Undo.
			OnModified();
			if (ChangeRedone != null)
				ChangeRedone(change);
		}

		/// <summary>
		/// Clears the undo and redo lists.
		/// </summary>
		public void Clear()
		{
			undoStack.Clear();
			redoStack.Clear();
			// Raised even when both stacks were already empty.
			OnModified();
		}

		private void OnModified()
		{
			if (Modified != null)
				Modified();
		}
	}
}
