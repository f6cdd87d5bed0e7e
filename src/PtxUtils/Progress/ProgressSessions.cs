using System;

namespace PtxUtils.Progress
{
	/// <summary>
	/// A task in progress, started with Progress.StartTask or StartIndefiniteTask and ended by Dispose.
	/// </summary>
	[StableAPI]
	public interface IProgressSessionBase : IDisposable
	{
		string Text { get; set; }

		bool AllowAbort { get; set; }

		bool Cancelled { get; }
	}

	/// <summary>A task with a known range of steps.</summary>
	[StableAPI]
	public interface IProgressSession : IProgressSessionBase
	{
		int Value { get; set; }

		void Incr(int val);
	}

	/// <summary>A task with no known end.</summary>
	[StableAPI]
	public interface IIndefiniteProgressSession : IProgressSessionBase
	{
		void Incr();
	}
}
