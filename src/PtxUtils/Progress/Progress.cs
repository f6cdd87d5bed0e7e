/*
 * Tracks progress per thread as a stack of nested contexts, each mapping its own min..max range
 * into a slice of its parent's 0..1 span, so nested work reports one overall fraction. Sessions
 * from StartTask or StartIndefiniteTask push a context when created and pop it on Dispose, so they
 * must be disposed in reverse order of creation, as using blocks do. Value and text changes are
 * forwarded to an optional display. Cancel sets a volatile flag that EndProgressIfCancelled and
 * the WaitForCompletion loops turn into ProgressCancelledException. Context state is guarded by
 * lockObject.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PtxUtils;

namespace PtxUtils.Progress
{
	public class Progress
	{
		/// <summary>
		/// ThreadStatic, so each thread gets its own instance, created lazily by Mgr.
		/// </summary>
		[ThreadStatic] private static Progress instance;
		private ProgressDisplay display;
		private readonly Stack<Context> contexts;
		private readonly Thread thread;
		protected volatile bool cancelled;
		private bool allowAbort;
		private string text;
		private readonly object lockObject = new object();
		protected Progress(Thread thread)
		{
			this.thread = thread;
			contexts = new Stack<Context>();
		}
		public static ProgressCreator ProgressCreationMethod { get; set; }

		public static Progress Mgr
		{
			get
			{
				var mgr = instance;
				if (mgr == null)
				{
					// A factory set in ProgressCreationMethod wins; otherwise the manager is bound
					// to the calling thread, which is the thread Cancel may abort.
					mgr = ProgressCreationMethod == null ? new Progress(Thread.CurrentThread) : ProgressCreationMethod();
					instance = mgr;
				}
				return mgr;
			}
		}

		public bool Cancelled
		{
			get
			{
				if (ExhaustiveDebugging.Enabled)
				{
					ErrorUtils.LogStackTrace("cancelled = " + cancelled + "; allowAbort = " + allowAbort);
				}
				return cancelled;
			}
		}

		public Thread Thread
		{
			get { return thread; }
		}

		public double AbsValue
		{
			get
			{
				lock(lockObject)
				{
					// With no context this returns -1, the same value an indefinite (-1, -1)
					// context reports.
					return contexts.Count == 0 ? -1 : contexts.Peek().AbsVal;
				}
			}
		}

		public bool AllowAbort
		{
			private get
			{
				lock(lockObject)
				{
					return contexts.Count == 0 ? allowAbort : contexts.Peek().AllowAbort;
				}
			}
			set
			{
				lock(lockObject)
				{
					if (contexts.Count == 0)
						allowAbort = value;
					else
					{
						var context = contexts.Peek();
						// A child can only allow abort if its parent did, so setting true cannot
						// override a parent's false.
						context.AllowAbort = context.ParentAllowAbort && value;
					}
				}
			}
		}

		private int Value
		{
			get
			{
				lock(lockObject)
				{
					if (contexts.Count == 0)
						throw new InvalidOperationException("Call Begin before getting value");
					return contexts.Peek().Value;
				}
			}
			set
			{
				lock(lockObject)
				{
					if (contexts.Count == 0)
						throw new InvalidOperationException("Call Begin before setting value");
					var context = contexts.Peek();
					context.Value = value;
					// The display receives the absolute 0..1 fraction, not the raw Value.
					if (display != null)
						display.SetProgressValue(context.AbsVal);
				}
			}
		}
#pragma warning disable 168

		public string Text
		{
			get
			{
				lock(lockObject)
				{
					// With no context this falls back to the base text, which Begin also uses as
					// the default text for an outermost context.
					return contexts.Count > 0 ? contexts.Peek().Text : text;
				}
			}
			private set
			{
				lock(lockObject)
				{
					if (contexts.Count > 0)
						contexts.Peek().Text = value;
					else
						text = value;
					if (display != null)
						display.SetProgressText(value);
				}
			}
		}
#pragma warning restore 168

		public IIndefiniteProgressSession StartIndefiniteTask(string progressText = null)
		{
			return new IndefiniteProgressSession(this, progressText);
		}

		public virtual IProgressSession StartTask(int min, int max, string progressText = null)
		{
			return new ProgressSession(this, min, max, progressText);
		}

		public void ForEach<T>(IEnumerable<T> collection, Action<T> action, string progressText = null)
		{
			ForEach(collection, t =>
			{
				action(t);
				return true;
			}, progressText);
		}

		public void ForEach<T>(IEnumerable<T> collection, Action<IProgressSession, T> action, string progressText = null)
		{
			ForEach(collection, (s, t) =>
			{
				action(s, t);
				return true;
			}, progressText);
		}

		public void ForEach<T>(IEnumerable<T> collection, Func<T, bool> function, string progressText = null)
		{
			ForEach(collection, (s, t) => function(t), progressText);
		}

		public void ForEach<T>(IEnumerable<T> collection, Func<IProgressSession, T, bool> function, string progressText = null)
		{
			// Non-list input is copied once so Count is known up front and the sequence is
			// enumerated only once; for 4 items each Incr(1) adds 0.25 of this task's slice.
			var list = collection as IList<T> ?? collection.ToList();
			using (var session = StartTask(0, list.Count, progressText))
			{
				foreach (T t in list)
				{
					// Returning false stops early; the using still disposes the session, popping
					// its context and setting it to Max.
					if (!function(session, t))
						return;
					session.Incr(1);
				}
			}
		}

		/// <summary>
		/// Sets progress control to its default state ready to start progress
		/// </summary>
		public void Reset()
		{
			lock(lockObject)
			{
				contexts.Clear();
				allowAbort = false;
				cancelled = false;
				if (ExhaustiveDebugging.Enabled)
				{
					ErrorUtils.LogStackTrace("cancelled = " + cancelled + "; allowAbort = " + allowAbort);
				}
				// Assigned after Clear so it lands in the base text field, and before the display
				// is dropped so the old display gets the empty text.
				Text = "";
				display = null;
			}
		}

		public static readonly BooleanSwitch ExhaustiveDebugging
			= new BooleanSwitch("ProgressExhaustiveDebugging", "Enable to debug progress indicator calls");

		public void SetDisplay(ProgressDisplay newDisplay)
		{
			lock(lockObject)
			{
				display = newDisplay;
			}
		}

		public void Cancel()
		{

			cancelled = true;
			if (ExhaustiveDebugging.Enabled)
			{
				ErrorUtils.LogStackTrace("cancelled = " + cancelled + "; allowAbort = " + allowAbort);
			}
			// Aborts the thread this manager was created for, which need not be the caller;
			// AllowAbort reads the top context's setting.
			if (AllowAbort)
				thread.Abort();
		}

		/// <summary>
		/// Throws a ProgressCancelledException if the user has cancelled
		/// </summary>
		public void EndProgressIfCancelled()
		{
			if (Cancelled)
				throw new ProgressCancelledException();
		}

		public void WaitForCompletion(WaitHandle handle)
		{
			// Polls every 250 ms so a cancel is noticed within about a quarter second; the
			// exception ends the wait, not the awaited work.
			while (!handle.WaitOne(250))
				EndProgressIfCancelled();
		}

		public T WaitForCompletion<T>(Task<T> task)
		{
			while (!task.Wait(250))
				EndProgressIfCancelled();
			// Reached only after Wait returned true; a faulted task makes Wait throw
			// AggregateException instead.
			return task.Result;
		}

		public void WaitForCompletion(Task task)
		{
			while (!task.Wait(250))
				EndProgressIfCancelled();
		}


		private sealed class Context
		{
			public readonly int Min;
			public readonly int Max;
			public readonly bool ParentAllowAbort;
			public int Value;
			public string Text;
			public bool AllowAbort;

			private readonly double start;
			private readonly double scale;

			public Context(int min, int max, string text, bool allowAbort, bool parentAllowAbort)
			{
				Min = min;
				Max = max;
				Value = min;
				start = 0;
				scale = 1;
				Text = text;
				AllowAbort = allowAbort;
				ParentAllowAbort = parentAllowAbort;
			}

			/// <summary>
			/// A null text inherits the parent's text, and the parent's AllowAbort becomes both
			/// this context's value and its ParentAllowAbort ceiling.
			/// </summary>
			public Context(int min, int max, string text, Context parentContext)
				: this(min, max, text ?? parentContext.Text, parentContext.AllowAbort, parentContext.AllowAbort)
			{
				// Under an indefinite parent start stays 0 and scale 1, so the child fills the
				// whole bar.
				if (parentContext.Max != -1 && parentContext.Min != -1)
				{
					start = parentContext.AbsVal;
					// The child covers one parent unit. Example: parent 0..10 at 3 with scale 1
					// gives start 0.3 and scale 0.1; a child 0..4 at 2 then reports 0.5 * 0.1 +
					// 0.3 = 0.35.
					scale = parentContext.scale / (parentContext.Max - parentContext.Min);
				}
			}

			public double AbsVal
			{
				get
				{
					if (Min == -1 && Max == -1)
						return -1;
					// A range with Max not above Min contributes 0; the result is then clamped to
					// 0..1.
					var val = Max > Min ? (double)(Value - Min) / (Max - Min) : 0;
					val = scale * val + start;
					if (val > 1)
						val = 1;
					if (val < 0)
						val = 0;
					return val;
				}
			}
		}

		private abstract class ProgressSessionBase : IProgressSessionBase
		{
			protected readonly Progress _progress;
			private bool _disposed;

			/// <summary>
			/// Community standard requires a Finalize to be defined when disposable is defined, even if it does nothing.
			/// </summary>
			~ProgressSessionBase()
			{
			}

			protected ProgressSessionBase(Progress progress)
			{
				_progress = progress;
			}

			public string Text
			{
				get
				{
					IfDisposedThrowException();
					return _progress.Text;
				}
				set
				{
					IfDisposedThrowException();
					_progress.Text = value;
				}
			}

			public bool AllowAbort
			{
				get
				{
					IfDisposedThrowException();
					return _progress.AllowAbort;
				}
				set
				{
					IfDisposedThrowException();
					_progress.AllowAbort = value;
				}
			}

			public bool Cancelled
			{
				get
				{
					IfDisposedThrowException();
					if (ExhaustiveDebugging.Enabled)
					{
						// Logs the base allowAbort field, not the top context's setting.
						ErrorUtils.LogStackTrace("cancelled = " + _progress.cancelled + "; allowAbort = " + _progress.allowAbort);
					}
					return _progress.cancelled;
				}
			}

			public virtual void Dispose()
			{
				_disposed = true;
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Community standard recommends this method to be called by any method which uses a member.
			/// This will ensure that an exception is thrown if a member is used after the class has been disposed.
			/// This method may not be able to be called by some virtual methods.
			/// </summary>
			protected void IfDisposedThrowException()
			{
				if (_disposed)
					throw new ObjectDisposedException("ProgressSession");
			}
		}

		private sealed class IndefiniteProgressSession : ProgressSessionBase, IIndefiniteProgressSession
		{
			public IndefiniteProgressSession(Progress progress, string text)
				: base(progress)
			{
				// Pushes an indefinite context, whose AbsVal is -1 until it is popped.
				_progress.Begin(-1, -1, text);
			}

			public override void Dispose()
			{
				_progress.End();
				base.Dispose();
			}

			public void Incr()
			{
				IfDisposedThrowException();
				// Only re-sends the current AbsValue to the display; nothing advances.
				_progress.Incr();
			}
		}

		private sealed class ProgressSession : ProgressSessionBase, IProgressSession
		{
			public ProgressSession(Progress progress, int min, int max, string text)
				: base(progress)
			{
				_progress.Begin(min, max, text);
			}

			public override void Dispose()
			{
				_progress.End();
				base.Dispose();
			}

			public int Value
			{
				get
				{
					IfDisposedThrowException();
					return _progress.Value;
				}
				set
				{
					IfDisposedThrowException();
					_progress.Value = value;
				}
			}

			public void Incr(int val)
			{
				IfDisposedThrowException();
				_progress.Incr(val);
			}
		}

		private void Begin(int min, int max, string progressText = null)
		{
			lock(lockObject)
			{
				// The outermost context takes the base allowAbort with a true ceiling, so the
				// AllowAbort setter can later turn it either way.
				var context = contexts.Count == 0 ? new Context(min, max, progressText ?? text, allowAbort, true) :
					new Context(min, max, progressText, contexts.Peek());
				contexts.Push(context);
				// Going through the setters pushes the new context's initial fraction and text to
				// the display.
				Value = context.Value;
				Text = context.Text;
			}
		}

		private void End()
		{
			lock(lockObject)
			{
				if (contexts.Count > 0)
				{
					var context = contexts.Peek();
					// Setting Max first shows this slice as finished, which equals the parent's
					// next unit, before the context is removed.
					Value = context.Max;
					contexts.Pop();
				}
				else
				{
					// End with no open context only clears the cancelled flag.
					cancelled = false;
					if (ExhaustiveDebugging.Enabled)
					{
						ErrorUtils.LogStackTrace("cancelled = " + cancelled + "; allowAbort = " + allowAbort);
					}
				}
				// Reassigning sends the now-visible text, the parent's or the base text, back to
				// the display.
				Text = Text;
			}
		}

		private void Incr(int val)
		{
			lock(lockObject)
			{
				if (contexts.Count == 0)
					throw new InvalidOperationException("Call Begin before incrementing value");
				var context = contexts.Peek();
				// Clamped to Min..Max; for 0..10 at 9, Incr(5) yields 10.
				context.Value = Math.Max(context.Min, Math.Min(context.Max, context.Value + val));
				if (display != null)
					display.SetProgressValue(AbsValue);
			}
		}

		private void Incr()
		{
			lock(lockObject)
			{
				if (display != null)
					display.SetProgressValue(AbsValue);
			}
		}

		/// <summary>
		/// Signature of the factory stored in ProgressCreationMethod.
		/// </summary>
		public delegate Progress ProgressCreator();
	}

	/// <summary>
	/// Thrown by EndProgressIfCancelled, and therefore by the WaitForCompletion loops, once Cancel
	/// has been called.
	/// </summary>
	[StableAPI]
	[Serializable]
	public class ProgressCancelledException: Exception
	{
		public ProgressCancelledException()
		{
		}
	}
}
