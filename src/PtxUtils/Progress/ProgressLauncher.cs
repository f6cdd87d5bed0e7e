using System;
using System.Diagnostics;
using System.Threading;
using PtxUtils;

namespace PtxUtils.Progress
{
	public class ProgressLauncher : IDisposable
	{
		internal static bool DisableAsyncDelegates { get; set; }

		readonly bool useAsyncDelegates = !Debugger.IsAttached && !Platform.IsLinux && !DisableAsyncDelegates;

		private volatile Progress mgr;
		private readonly CancelModes cancelMode;
		private readonly ThreadStart action;
		private Thread thread;
		private readonly ManualResetEvent actionStartedEvent = new ManualResetEvent(false);
		private readonly ManualResetEvent actionCompletedEvent = new ManualResetEvent(false);
		private IAsyncResult ar;
		private ThreadStart dlgt;
		private volatile Exception exception;
		private bool cleanedup;

		public ProgressLauncher(ThreadStart action, CancelModes cancelMode)
		{
			this.action = action;
			this.cancelMode = cancelMode;
		}

		public Progress Manager
		{
			get { return mgr; }
		}

		/// <exception cref="ProgressCancelledException">If the progress object was cancelled before it got fully started</exception>
		public void Start()
		{
			dlgt = RunAction;
			if (useAsyncDelegates)
			{
				ar = dlgt.BeginInvoke(null, null);
			}
			else
			{
				thread = new Thread(dlgt) { Name = "Progress Launcher Task" };
				thread.Start();
			}

			actionStartedEvent.WaitOne(10000, false);
			var waited = 10;
			while (mgr == null && exception == null && (waited <= 80))
			{
				Trace.TraceInformation("### Waited {0} seconds.  Still waiting for the thread to start.", waited);
				waited += 10;
				actionStartedEvent.WaitOne(10000, false);
			}
			if (mgr == null)
			{
				if (exception != null)
					ErrorUtils.LogException(exception);
				throw new InvalidOperationException("Worker thread died unexpectedly");
			}
		}

		/// <returns>True if completed, false otherwise</returns>
		/// <exception cref="ProgressCancelledException">If the user cancelled</exception>
		public bool Wait(int milliseconds)
		{
			if (cleanedup)
				return true; // Already finished
			if (!actionCompletedEvent.WaitOne(milliseconds, false))
			{
				// See if it's still alive - might be a misbehaved plug-in
				if (thread != null && !thread.IsAlive)
				{
					actionCompletedEvent.Set();
					mgr.Reset();
					cleanedup = true;
					if (exception != null)
						throw exception;	// IFWA-494: Don't eat exceptions from misbehaved plug-ins
					return true;
				}

				return false;
			}
			try
			{
				cleanedup = true;
				if (useAsyncDelegates)
					dlgt.EndInvoke(ar);
				else
				{
					thread.Join();
					if (exception != null)
					{
						ErrorUtils.SaveStackTrace(exception);
						throw exception;
					}
				}
				if (mgr.Cancelled)
				{
					cleanedup = true;
					if (cancelMode == CancelModes.Abortable)
						throw new ProgressCancelledException();
				}
				return true;
			}
			catch (Exception e)
			{
				if (IsThreadAbort(e))
				{
					cleanedup = true;
					throw new ProgressCancelledException();
				}
				throw;
			}
		}

		public bool Aborting
		{
			get { return thread != null && thread.IsAlive && cancelMode == CancelModes.Abortable && mgr.Cancelled; }
		}

		public bool Completed
		{
			get
			{
				if (cleanedup)
					return true;
				if (actionCompletedEvent.WaitOne(0, false))
					return true;
				// See if it's still alive - might be a misbehaved plug-in
				if (thread != null && !thread.IsAlive)
				{
					actionCompletedEvent.Set();
					return true;
				}
				return false;
			}
		}

		public void Abort()
		{
			if (cleanedup || actionCompletedEvent.WaitOne(0, false))
				return;  // Already finished
			cleanedup = true;
			if (thread != null && thread.IsAlive)
			{
				thread.Abort();
				var cTries = 0;
				while (thread.IsAlive && cTries++ < 20)
					Thread.Sleep(25);
			}
			mgr.Reset();
			actionCompletedEvent.Set(); // Pretend we finished
		}

		private void RunAction()
		{
			try
			{
				if (thread == null)
					thread = Thread.CurrentThread;
				Progress.Mgr.Reset();
				Progress.Mgr.AllowAbort = cancelMode == CancelModes.Abortable;
				mgr = Progress.Mgr;
				actionStartedEvent.Set();

				action();
			}
			catch (Exception e)
			{
				exception = e;
				if (IsThreadAbort(e))
					Trace.TraceInformation("### {0}",
						"The following ThreadAbortException probably happened because the thread was cancelled. " +
						"The stack trace is helpful because it shows where the execution was interrupted.");
				ErrorUtils.LogException(e);
				if (useAsyncDelegates)
				{
					mgr.Reset();
					if (!(e is ProgressCancelledException))
						throw;  // Rethrow so catcher of exception on other end in Activity Monitor can access the exception - only for the async case -- see IFWA-494
				}
			}
			finally
			{
				// set this flag last, because Wait() cares about it.
				actionCompletedEvent.Set();
			}
		}

		private static bool IsThreadAbort(Exception ex)
		{
			do
			{
				if (ex is ThreadAbortException)
					return true;
				ex = ex.InnerException;
			} while (ex != null);
			return false;
		}

		public void Dispose()
		{
			actionStartedEvent.Close();
			// A worker that is still running sets this event when it ends, so it stays open for it.
			if (Completed)
				actionCompletedEvent.Close();
		}
	}
}
