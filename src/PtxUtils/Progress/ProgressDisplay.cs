namespace PtxUtils.Progress
{
	/// <summary>
	/// Shows the progress of a task; supplied by the caller's user interface (see Progress.SetDisplay).
	/// </summary>
	[StableAPI]
	public interface ProgressDisplay
	{
		/// <summary>The fraction done, from 0 to 1, or -1 when it is not known.</summary>
		void SetProgressValue(double value);

		void SetProgressText(string text);
	}
}
