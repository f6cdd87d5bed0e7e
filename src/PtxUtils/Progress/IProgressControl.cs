namespace PtxUtils.Progress
{
	/// <summary>
	/// The control that shows a background task's progress; the caller's ProgressUtils implementation
	/// hands it to the task.
	/// </summary>
	[StableAPI]
	public interface IProgressControl
	{
	}
}
