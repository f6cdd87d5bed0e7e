namespace PtxUtils.UndoRedo
{
	/// <summary>
	/// A change on the <see cref="UndoRedoStack"/>, which knows how to undo and redo itself.
	/// </summary>
	public interface UndoRedoChange
	{
		void Undo();

		void Redo();

		string Description { get; }
	}
}
