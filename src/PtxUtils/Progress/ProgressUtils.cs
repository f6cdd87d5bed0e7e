using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using PtxUtils;

namespace PtxUtils.Progress
{
	[StableAPI]
	public abstract class ProgressUtils
	{
		/// <summary>
		/// True if the current thread is the main UI thread.
		/// </summary>
		[StableAPI]
		protected abstract bool OnMainUiThreadInternal { get; }

		/// <summary>
		/// Execute the given action on the main UI thread and block until complete.
		/// </summary>
		[StableAPI]
		protected abstract void InvokeOnUIThreadInternal(ThreadStart action, bool exclusively);

		/// <summary>
		/// Execute the given action on the main UI thread
		/// </summary>
		[StableAPI]
		protected abstract void InvokeLaterOnUIThreadInternal(ThreadStart action);

		/// <summary>
		/// Execute the given action on the main UI thread
		/// </summary>
		protected abstract void InvokeLaterOnUIThreadAllowingReEntryInternal(ThreadStart action);

		/// <summary>
		/// Execute the given action on the main UI thread upon idle
		/// </summary>
		[StableAPI]
		protected abstract EventHandler InvokeLaterOnIdleInternal(ThreadStart action, EventHandler cancelIdleEvent);
		protected abstract EventHandler InvokeLaterOnIdleInternal(ThreadStart action, EventHandler cancelIdleEvent, int msDelay);
		/// <summary>
		/// Fornormal Idle actions, prefer the overload that provides both action and event.
		/// </summary>
		[StableAPI]
		protected abstract void CancelInvokeLaterOnIdleInternal(EventHandler idleEvent);

		/// <summary>
		/// Execute the given action on the main UI thread upon idle.
		/// </summary>
		[StableAPI]
		protected abstract void InvokeLaterOnIdleInternal(ThreadStart action);

		/// <summary>
		/// Execute the given action with progress indicator
		/// </summary>
		[StableAPI]
		protected abstract void ExecuteInternal(string title, CancelModes cancelMode, ThreadStart action, bool topMost);

		/// <summary>
		/// Execute the given action with progress indicator. The action will be executed on the same
		/// (i.e., the current) thread.
		/// </summary>
		[StableAPI]
		protected abstract void ExecuteOnSameThreadInternal(string title, CancelModes cancelMode, ThreadStart action);

		protected abstract BackgroundExecution CurrentExecutingBackgroundSingleAsyncInternal(BackgroundExecutionAction action);

		/// <summary>
		/// Starts the given action on a background thread, but no other actions on the thread will start until this one completes.
		/// </summary>
		[StableAPI]
		protected abstract void ExecuteInBackgroundSingleAsyncInternal(IComponent parentControl, string title, CancelModes cancelMode,
			BackgroundExecutionAction action, ThreadStart cancelAction, ExceptionHandlerDelegate exceptionHandler);

		/// <summary>
		/// Execute the given action with progress indicator in the background
		/// </summary>
		/// <param name="parentControl"></param>
		/// <param name="title"></param>
		/// <param name="cancelMode"></param>
		/// <param name="action"></param>
		/// <param name="cancelAction"></param>
		/// <param name="exceptionHandler"></param>
		/// <returns></returns>
		[StableAPI]
		protected abstract BackgroundExecution ExecuteInBackgroundInternal(IComponent parentControl, string title,
			CancelModes cancelMode, Action<IProgressControl> action, ThreadStart cancelAction,
			ExceptionHandlerDelegate exceptionHandler, ProgressBarOptions options = null);

		[StableAPI]
		public static ProgressUtils Implementation = new DoNothingProgressUtils();

		/// <summary>
		/// A flag to indicate that the form on which everything happens is in the process of being closed so
		/// while the control needing one last update still works, others need to stop playing with the control.
		/// </summary>
		public static bool IsMainFormClosing { get; set; } = false;

		[StableAPI]
		public static bool OnMainUiThread => Implementation.OnMainUiThreadInternal;

		public static void ResetImplementation()
		{
			Implementation = new DoNothingProgressUtils();
		}

		[StableAPI]
		public static void AssertOnMainUiThread()
		{
			Trace.Assert(OnMainUiThread, "This thread is not the main UI thread (but should be!).");
		}

		/// <summary>
		/// Execute the given action on the main UI thread and block until complete.
		/// </summary>
		[StableAPI]
		public static void InvokeOnUIThread(ThreadStart action)
		{
			Implementation.InvokeOnUIThreadInternal(action, false);
		}

		/// <summary>
		/// During the time this action is running on the UI thread, no Windows messages are allowed to be
		/// processed on this thread.  Use this when the action may call another form that needs to process
		/// window messages or when a message loop should not be running for the duration of the action. It
		/// is OK if the action does not actually call any Windows code, it just has to be OK for a modal dialog
		/// to pop up at some point while this action is running.
		/// </summary>
		[StableAPI]
		public static void InvokeExclusivelyOnUIThread(ThreadStart action)
		{
			Implementation.InvokeOnUIThreadInternal(action, true);
		}
		/// <summary>
		/// Execute the given action on the main UI thread
		/// </summary>
		[StableAPI]
		public static void InvokeLaterOnUIThread(ThreadStart action)
		{
			// Am concerned about such an invokeLater call happens after the last event has been 
			// pumped and can never get handled,  thus causing an exception to be thrown when you 
			// exit. However, I would not have anyone use this really for such things as drawing, 
			// so don't even think this should ever cause a problem... ever. (FWR-2529)
			if (!IsMainFormClosing)
				Implementation.InvokeLaterOnUIThreadInternal(action);
		}

		/// <summary>
		/// Execute the given action on the main UI thread upon idle, regardless of which thread we are on.
		/// </summary>
		public static void AlwaysInvokeLaterOnUiThread(ThreadStart action)
		{
			Implementation.InvokeLaterOnIdleInternal(() => action());
		}

		/// <summary>
		/// Do the action now if we are on the UI thread, otherwise InvokeLater it (makes more sense than InvokeNow).
		/// NOTE: we are no longer running actions executed with InvokeLaterOnUIThread when already on the UI Thread.
		/// This RARELY causes old-style behavior, e.g. a test where we drove the UI thread from an action previously
		/// in front of us in the queue and needed the later action to run before we return to the main loop.
		/// Some of these are available now as InvokeLaterOnUIThreadAllowingReEntry
		/// </summary>
		/// <param name="action"></param>
		public static void InvokeNowOrLaterOnUIThread(ThreadStart action)
		{
			if (OnMainUiThread)
				action();
			else
				InvokeLaterOnUIThread(action);

		}

		/// <summary>
		/// InvokeLater the action on the UI thread if condition is true. Do nothing if condition is false.
		/// </summary>
		/// <param name="condition">If true, do the action. If false, do nothing.</param>
		/// <param name="action"></param>
		public static void InvokeLaterOnUIThreadConditional(bool condition, ThreadStart action)
		{
			if (!condition)
				return;
			InvokeLaterOnUIThread(action);
		}

		/// <summary>
		/// Execute the provided action on the main UI thread later.  This is appropriate for calls from an event handler
		/// where you need the current event processing to complete before running the action. (Compare InvokeLaterOnUIThread
		/// which is used when we want the action to wait till we get back to the main message loop, but check that explicitly
		/// with OnMainUiThread. We don't need to be checking OnMainUiThread in a call to this method.)
		/// </summary>
		public static void InvokeLaterOnUIThreadAllowingReEntry(ThreadStart action)
		{
			Implementation.InvokeLaterOnUIThreadAllowingReEntryInternal(action);
		}

		/// <summary>
		/// Execute the given action on the main UI thread upon idle
		/// </summary>
		[StableAPI]
		public static EventHandler InvokeLaterOnIdle(ThreadStart action, EventHandler cancelIdleEvent)
		{
			// Similar to InvokeLaterOnUIThread above, we want to avoid adding an item if the form has
			// already been asked to close. This prevents a clean-up InvokeLaterOnIdle from getting
			// hung up (which then keeps you from being able to exit) if the actions all were already
			// executed and so it can't be cancelled. (This is a corner case where you try to exit
			// repeatedly.)
			return IsMainFormClosing ? null : Implementation.InvokeLaterOnIdleInternal(action, cancelIdleEvent);
		}

		public static EventHandler InvokeLaterOnIdle(ThreadStart action, EventHandler cancelIdleEvent, int msMinDelay)
		{
			return IsMainFormClosing ? null : Implementation.InvokeLaterOnIdleInternal(action, cancelIdleEvent, msMinDelay);
		}

		/// <summary>
		/// You can only cancel an action if it was added with a non-null cancel event.
		/// </summary>
		[StableAPI]
		public static void CancelInvokeLaterOnIdle(EventHandler idleEvent)
		{
			Implementation.CancelInvokeLaterOnIdleInternal(idleEvent);
		}

		/// <summary>
		/// Execute the given action on the main UI thread upon idle
		/// </summary>
		[StableAPI]
		public static void InvokeLaterOnIdle(ThreadStart action)
		{
			Implementation.InvokeLaterOnIdleInternal(action);
		}

		/// <summary>
		/// Execute the given action with progress indicator
		/// </summary>
		[StableAPI]
		public static void Execute(string title, CancelModes cancelMode, ThreadStart action, bool topMost = false)
		{
			Implementation.ExecuteInternal(title, cancelMode, action, topMost);
		}

		[StableAPI]
		public static void Execute(string title, ThreadStart action)
		{
			Execute(title, CancelModes.NonCancelable, action);
		}

		[StableAPI]
		public static void Execute(ThreadStart action)
		{
			Execute("", CancelModes.NonCancelable, action);
		}

		/// <summary>
		/// Execute the given action with progress indicator. The action will be executed on the same
		/// (i.e., the current) thread.
		/// </summary>
		[StableAPI]
		public static void ExecuteOnSameThread(string title, CancelModes cancelMode, ThreadStart action)
		{
			Implementation.ExecuteOnSameThreadInternal(title, cancelMode, action);
		}

		public static BackgroundExecution CurrentExecutingBackgroundSingleAsync(BackgroundExecutionAction action)
		{
			return Implementation.CurrentExecutingBackgroundSingleAsyncInternal(action);
		}

		/// <summary>
		/// Execute the given action with progress indicator in the background. The background action executed here will
		/// be queued and it wont release background thread until all previous task are completed and the background ends.
		/// The execution order of delegates here is internally maintained.
		///
		/// It should be used when the option 'single execution' is desired, so that only one such action will run at a
		/// time (the second one will wait for the first to complete).
		/// </summary>
		/// <param name="parentControl"></param>
		/// <param name="title"></param>
		/// <param name="cancelMode"></param>
		/// <param name="action"></param>
		/// <param name="cancelAction"></param>
		/// <param name="exceptionHandler"></param>
		[StableAPI]
		public static void ExecuteInBackgroundSingleAsync(IComponent parentControl, string title, CancelModes cancelMode,
			BackgroundExecutionAction action, ThreadStart cancelAction, ExceptionHandlerDelegate exceptionHandler)
		{
			Implementation.ExecuteInBackgroundSingleAsyncInternal(parentControl, title, cancelMode, action, cancelAction, exceptionHandler);
		}

		/// <summary>
		/// Execute the given action with progress indicator in the background
		/// </summary>
		/// <param name="parentControl"></param>
		/// <param name="title"></param>
		/// <param name="cancelMode"></param>
		/// <param name="action"></param>
		/// <param name="cancelAction"></param>
		/// <param name="exceptionHandler"></param>
		[StableAPI]
		public static BackgroundExecution ExecuteInBackground(IComponent parentControl, string title, CancelModes cancelMode,
			ThreadStart action, ThreadStart cancelAction, ExceptionHandlerDelegate exceptionHandler, ProgressBarOptions options = null)
		{
			return ExecuteInBackground(parentControl, title, cancelMode, control => action(), cancelAction, exceptionHandler, options);
		}

		/// <summary>
		/// Execute the given action with progress indicator in the background
		/// </summary>
		/// <param name="parentControl"></param>
		/// <param name="title"></param>
		/// <param name="cancelMode"></param>
		/// <param name="action"></param>
		/// <param name="cancelAction"></param>
		/// <param name="exceptionHandler"></param>
		[StableAPI]
		public static BackgroundExecution ExecuteInBackground(IComponent parentControl, string title, CancelModes cancelMode,
			Action<IProgressControl> action, ThreadStart cancelAction, ExceptionHandlerDelegate exceptionHandler, ProgressBarOptions options = null)
		{
			return Implementation.ExecuteInBackgroundInternal(parentControl, title, cancelMode,
				action, cancelAction, exceptionHandler, options);
		}


		/// <summary>
		/// A simpler way to do an action repeatedly in parallel with progress.
		/// Uses the framework's Parallel.ForEach() method.
		/// Example Usage:
		/// var items = new[] { "one", "two", "three" };
		/// ProgressUtils.RunInParallel(items, item => UseItem(item));
		/// </summary>
		/// <param name="items">items to process</param>
		/// <param name="action">The action to be done for each item.  Should not access anything
		/// outside the item that is not thread-safe.</param>
		/// <param name="options"></param>
		public static void RunInParallel<T>(System.Collections.Generic.IEnumerable<T> items, Action<T> action, ParallelOptions options = null)
		{
			// we're keeping the "options" argument around for backwards compatability
			// in case clients are already using it.

			// Also, we are protecting clients from having to deal with AggregateException here.
			try
			{
				if (options == null)
					Parallel.ForEach(items, action);
				else
					Parallel.ForEach(items, options, action);
			}
			catch (AggregateException aggEx)
			{
				var ex = aggEx.GetBaseException();
#pragma warning disable 168
				if (ex is ProgressCancelledException)
					throw ex;
#pragma warning restore 168
				throw;
			}
		}

		[StableAPI]
		public delegate void ExceptionHandlerDelegate(Exception exception);

		[StableAPI]
		public delegate void BackgroundExecutionAction(BackgroundExecution backgroundExecution);

		private sealed class DoNothingProgressUtils: ProgressUtils
		{
			protected override bool OnMainUiThreadInternal => true;

			protected override void InvokeOnUIThreadInternal(ThreadStart action, bool exclusively)
			{
			}

			protected override void InvokeLaterOnUIThreadInternal(ThreadStart action)
			{
			}

			protected override void InvokeLaterOnUIThreadAllowingReEntryInternal(ThreadStart action)
			{
			}

			protected override EventHandler InvokeLaterOnIdleInternal(ThreadStart action, EventHandler cancelIdleEvent)
			{
				return null;

			}

			protected override EventHandler InvokeLaterOnIdleInternal(ThreadStart action, EventHandler cancelIdleEvent, int msDelay)
			{
				return null;
			}

			protected override void CancelInvokeLaterOnIdleInternal(EventHandler idleEvent)
			{
			}

			protected override void InvokeLaterOnIdleInternal(ThreadStart action)
			{
			}

			protected override void ExecuteInternal(string title, CancelModes cancelMode, ThreadStart action, bool topMost)
			{
				action();
			}

			protected override void ExecuteOnSameThreadInternal(string title, CancelModes cancelMode, ThreadStart action)
			{
				action();
			}

			protected override BackgroundExecution CurrentExecutingBackgroundSingleAsyncInternal(BackgroundExecutionAction action)
			{
				return null;
			}

			protected override void ExecuteInBackgroundSingleAsyncInternal(IComponent parentControl, string title, CancelModes cancelMode, BackgroundExecutionAction action, ThreadStart cancelAction,
				ExceptionHandlerDelegate exceptionHandler)
			{
			}

			protected override BackgroundExecution ExecuteInBackgroundInternal(IComponent parentControl, string title, CancelModes cancelMode,
				Action<IProgressControl> action, ThreadStart cancelAction, ExceptionHandlerDelegate exceptionHandler, ProgressBarOptions options = null)
			{
				return null;
			}
		}
	}

	[StableAPI]
	public sealed class ProgressBarOptions
	{
		/// <summary>
		/// Setting True when custom control is used to display progress bar
		/// </summary>
		[StableAPI]
		public bool AutoSizeControlToProgressBar;
		/// <summary>
		/// Custom cancel button text
		/// </summary>
		[StableAPI]
		public string CancelButtonText;
		/// <summary>
		/// True to show a border around the progress control.
		/// By default it is set to True
		/// </summary>
		[StableAPI]
		public bool ShowProgressControlBorder = true;
	}

	[StableAPI]
	public class BackgroundExecution: IDisposable
	{
		private readonly ProgressLauncher launcher;
		private readonly ManualResetEvent completedEvent = new ManualResetEvent(false);
		private readonly ManualResetEvent abortedEvent = new ManualResetEvent(false);
		private volatile bool disposed;

		public BackgroundExecution(ProgressLauncher launcher)
		{
			this.launcher = launcher;
		}

		public void MarkCompleted()
		{
			if (IsDisposed)
				return;
			completedEvent.Set();
		}

		[StableAPI]
		public void Cancel()
		{
			if (!completedEvent.WaitOne(0, false))
			{
				try
				{
					// signal the background thread to close nicely
					launcher.Manager.Cancel();
					if (!launcher.Wait(250))
						ErrorUtils.LogStackTrace("Cancel did not complete in allotted time. Should check to see if more cancel checks need to be added to code.");
				}
				catch (ProgressCancelledException)
				{
					// this is what we expect when the task gets cancelled.
				}
			}
		}

		/// <summary>
		/// This shouldn't be used since aborting a thread while the thread might be doing work can lead to instability.
		/// </summary>
		[StableAPI]
		[Obsolete("This should no longer be used since aborting a thread can lead to instability")]
		public void Abort()
		{
			if (abortedEvent.WaitOne(0, false) || completedEvent.WaitOne(0, false))
				return;
			abortedEvent.Set();
			launcher.Abort();
			MarkCompleted();
		}

		[StableAPI]
		public bool Aborted
		{
			get { return abortedEvent.WaitOne(0, false); }
		}

		[StableAPI]
		public bool Wait(int milliseconds)
		{
			return completedEvent.WaitOne(milliseconds, false);
		}

		[StableAPI]
		public bool IsDisposed
		{
			get { return disposed; }
		}

		[StableAPI]
		public void Dispose()
		{
			abortedEvent.Close();
			completedEvent.Close();
			disposed = true;
		}
	}
}
