namespace PtxUtils.Progress
{
	/// <summary>
	/// Whether the user can stop a task: not at all, by asking it to stop (the task checks
	/// Progress.Cancelled), or by aborting its thread.
	/// </summary>
	[StableAPI]
	public enum CancelModes
	{
		NonCancelable,
		Cancelable,
		Abortable
	}
}
