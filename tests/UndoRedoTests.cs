/*
 * Drives UndoRedoStack, MultiItemChange and ItemChangeWatcher using test changes that either
 * append to a shared log or write text back into items. Through the log and the stack's event
 * handlers, the tests fix the order of calls: the change's own Undo or Redo runs first, then
 * Modified, then ChangeUndone or ChangeRedone. Item implements ICloneable and IDeepEquatable for
 * the watcher. After the watcher is disposed, the test expects one change named Edit that covers
 * only the items that differ.
 */
using System;
using System.Collections.Generic;
using PtxUtils;
using PtxUtils.UndoRedo;
using Xunit;

namespace Tests
{
	public class UndoRedoTests
	{
		/// <summary>
		/// Appends "undo" or "redo" plus its description to the shared log, so the tests can see
		/// where its calls fall among the stack's events.
		/// </summary>
		private sealed class LoggedChange : UndoRedoChange
		{
			private readonly List<string> log;

			public LoggedChange(List<string> log, string description)
			{
				this.log = log;
				Description = description;
			}

			public void Undo() => log.Add("undo " + Description);

			public void Redo() => log.Add("redo " + Description);

			public string Description { get; }
		}

		[Fact]
		public void UndoRedoStack_UndoesAndRedoesWithEvents()
		{
			var log = new List<string>();
			var stack = new UndoRedoStack();
			// The handler reads CanUndo and CanRedo while the event runs, so the log shows the
			// state after the move.
			stack.Modified += () => log.Add("modified " + stack.CanUndo + " " + stack.CanRedo);
			stack.ChangeUndone += c => log.Add("undone " + c.Description);
			stack.ChangeRedone += c => log.Add("redone " + c.Description);
			var first = new LoggedChange(log, "first");
			stack.AddChange(first);
			stack.AddChange(new LoggedChange(log, "second"));
			Assert.Equal("second", stack.UndoDescription);
			// RedoDescription is empty, not null, when there is nothing to redo.
			Assert.Equal("", stack.RedoDescription);

			log.Clear();
			stack.Undo();
			// The change is undone before Modified fires, and ChangeUndone comes last.
			Assert.Equal(new[] { "undo second", "modified True True", "undone second" }, log);
			Assert.Equal("first", stack.UndoDescription);
			Assert.Equal("second", stack.RedoDescription);

			log.Clear();
			stack.Redo();
			Assert.Equal(new[] { "redo second", "modified True False", "redone second" }, log);

			stack.Undo();
			stack.Undo();
			Assert.False(stack.CanUndo);
			log.Clear();
			// Undo on an empty undo side does nothing and raises no event.
			stack.Undo();
			Assert.Empty(log);

			// Adding a change after undoing clears everything that could be redone.
			stack.AddChange(new LoggedChange(log, "third"));
			Assert.False(stack.CanRedo);
			Assert.Equal("third", stack.UndoDescription);
		}

		[Fact]
		public void UndoRedoStack_RefusesChangeAddedTwice()
		{
			var stack = new UndoRedoStack();
			var change = new LoggedChange(new List<string>(), "c");
			stack.AddChange(change);
			Assert.Throws<ArgumentException>(() => stack.AddChange(change));
			stack.Undo();
			// The change is refused even after it has moved to the redo side.
			Assert.Throws<ArgumentException>(() => stack.AddChange(change));
			Assert.Throws<ArgumentNullException>(() => stack.AddChange(null));
		}

		[Fact]
		public void MultiItemChange_UndoesAndRedoesEveryChange()
		{
			var log = new List<string>();
			var multi = new MultiItemChange(new UndoRedoChange[] { new LoggedChange(log, "a"), new LoggedChange(log, "b") }, "both");
			multi.Undo();
			multi.Redo();
			// Undo runs from last to first, and Redo runs from first to last.
			Assert.Equal(new[] { "undo b", "undo a", "redo a", "redo b" }, log);
			Assert.Equal("both", multi.Description);
		}

		/// <summary>
		/// Clone copies both fields, and DeepEquals compares both fields, so a changed Text is
		/// detected.
		/// </summary>
		private sealed class Item : ICloneable, IDeepEquatable<Item>
		{
			public int Id;
			public string Text;

			public object Clone() => new Item { Id = Id, Text = Text };

			public bool DeepEquals(Item other) => other.Id == Id && other.Text == Text;
		}

		/// <summary>
		/// Puts back one of the two texts captured when the watcher built the change.
		/// </summary>
		private sealed class TextChange : UndoRedoChange
		{
			private readonly Item item;
			private readonly string oldText;
			private readonly string newText;

			public TextChange(Item item, string oldText, string newText)
			{
				this.item = item;
				this.oldText = oldText;
				this.newText = newText;
			}

			public void Undo() => item.Text = oldText;

			public void Redo() => item.Text = newText;

			public string Description => "text";
		}

		private sealed class ItemWatcher : ItemChangeWatcher<Item>
		{
			private readonly Item[] items;
			public readonly List<int> Changed = new List<int>();

			public ItemWatcher(UndoRedoStack stack, Item[] items)
				: base(stack, "Edit", items)
			{
				this.items = items;
			}

			/// <summary>
			/// The Id picks the live item from the array, so Undo and Redo edit the real item and
			/// not the state object passed in.
			/// </summary>
			protected override UndoRedoChange CreateChange(Item originalState, Item newState)
			{
				Changed.Add(newState.Id);
				return new TextChange(items[newState.Id], originalState.Text, newState.Text);
			}
		}

		[Fact]
		public void ItemChangeWatcher_RecordsOneUndoableChange()
		{
			var stack = new UndoRedoStack();
			var items = new[] { new Item { Id = 0, Text = "a" }, new Item { Id = 1, Text = "b" }, new Item { Id = 2, Text = "c" } };
			// Disposing with no edits adds no change.
			using (new ItemWatcher(stack, items))
			{
			}
			Assert.False(stack.CanUndo);

			var watcher = new ItemWatcher(stack, items);
			using (watcher)
			{
				items[0].Text = "A";
				items[2].Text = "C";
			}
			// Only items 0 and 2 differ, and they are reported in array order.
			Assert.Equal(new[] { 0, 2 }, watcher.Changed);
			Assert.Equal("Edit", stack.UndoDescription);
			// A single Undo restores both items, because they were recorded as one change.
			stack.Undo();
			Assert.False(stack.CanUndo);
			Assert.Equal(new[] { "a", "b", "c" }, Array.ConvertAll(items, i => i.Text));
			stack.Redo();
			Assert.Equal(new[] { "A", "b", "C" }, Array.ConvertAll(items, i => i.Text));
		}
	}
}
