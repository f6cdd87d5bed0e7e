using System.Collections.Generic;
using PtxUtils;

namespace PtxUtils.UndoRedo
{
	/// <summary>
	/// Groups several changes under one description so the stack treats them as a single entry.
	/// </summary>
	public sealed class MultiItemChange : UndoRedoChange
	{
		public MultiItemChange(UndoRedoChange[] itemChanges, string description)
		{
			this.itemChanges = itemChanges;
			Description = description;
		}

		public void Undo()
		{
			// Undo walks the changes in reverse order, so a change is undone before those it rests on.
			for (int i = itemChanges.Length - 1; i >= 0; i--)
				itemChanges[i].Undo();
		}

		public void Redo()
		{
			foreach (var c in itemChanges)
				c.Redo();
		}

		public string Description { get; }

		public IEnumerable<UndoRedoChange> AllChanges
		{
			// Returns the stored array itself, not a copy.
			get { return itemChanges; }
		}

		readonly UndoRedoChange[] itemChanges;
	}
}
