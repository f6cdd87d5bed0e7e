/*
 * Tests the Progress manager, ProgressUtils' default and parallel helpers, and ProgressLauncher's
 * background runs. WithFreshManager resets the shared Progress.Mgr before and after each test. It
 * also attaches a display that records every value and text sent to it, so assertions can read
 * back that history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PtxUtils.Progress;
using Xunit;

namespace Tests
{
	public class ProgressTests
	{
		private sealed class RecordingDisplay : ProgressDisplay
		{
			public readonly List<double> Values = new List<double>();
			public readonly List<string> Texts = new List<string>();

			public void SetProgressValue(double value) => Values.Add(value);

			public void SetProgressText(string text) => Texts.Add(text);
		}

		private static void WithFreshManager(Action<Progress, RecordingDisplay> test)
		{
			var mgr = Progress.Mgr;
			mgr.Reset();
			var display = new RecordingDisplay();
			mgr.SetDisplay(display);
			try
			{
				test(mgr, display);
			}
			finally
			{
				mgr.Reset();
			}
		}

		[Fact]
		public void ForEach_VisitsItemsAndReportsProgress()
		{
			WithFreshManager((mgr, display) =>
			{
				var seen = new List<int>();
				mgr.ForEach(new[] { 1, 2, 3 }, i => seen.Add(i));
				Assert.Equal(new[] { 1, 2, 3 }, seen);
				// Values[1] is 1/3, one of three items done, compared to six decimal places. The
				// last value is 1.
				Assert.Equal(1.0 / 3, display.Values[1], 6);
				Assert.Equal(1.0, display.Values.Last());

				seen.Clear();
				// This overload stops once the body returns false: item 2 returns false, so item 3
				// is never visited.
				mgr.ForEach(new[] { 1, 2, 3 }, i =>
				{
					seen.Add(i);
					return i < 2;
				});
				Assert.Equal(new[] { 1, 2 }, seen);
			});
		}

		[Fact]
		public void NestedSessions_ReportAbsoluteValuesAndText()
		{
			WithFreshManager((mgr, display) =>
			{
				using (var outer = mgr.StartTask(0, 2, "outer"))
				{
					Assert.Equal("outer", display.Texts.Last());
					// The outer range 0..2 at value 1 gives 0.5 overall. The inner range 0..4 fits
					// onto the outer's next step, 0.5 to 1, so inner value 2 gives 0.5 + 2/4 × 0.5
					// = 0.75.
					outer.Value = 1;
					Assert.Equal(0.5, display.Values.Last());
					using (var inner = mgr.StartTask(0, 4, "inner"))
					{
						Assert.Equal("inner", display.Texts.Last());
						inner.Value = 2;
						Assert.Equal(0.75, display.Values.Last());
						Assert.Equal(0.75, mgr.AbsValue);
						inner.Text = "step";
						Assert.Equal("step", display.Texts.Last());
					}
					// Disposing the inner task restores the outer's text, and Incr(1) takes the
					// outer task to 2, which is 1.0.
					Assert.Equal("outer", display.Texts.Last());
					outer.Incr(1);
					Assert.Equal(1.0, display.Values.Last());
				}
			});
		}

		[Fact]
		public void WaitForCompletion_ThrowsOnceCancelled()
		{
			WithFreshManager((mgr, display) =>
			{
				Assert.Equal(5, mgr.WaitForCompletion(Task.FromResult(5)));
				// After Cancel, waiting on a handle or task that never completes throws
				// ProgressCancelledException instead of blocking.
				mgr.Cancel();
				Assert.True(mgr.Cancelled);
				using (var never = new ManualResetEvent(false))
					Assert.Throws<ProgressCancelledException>(() => mgr.WaitForCompletion(never));
				Assert.Throws<ProgressCancelledException>(() => mgr.WaitForCompletion(new TaskCompletionSource<int>().Task));
			});
		}

		[Fact]
		public void DefaultImplementation_RunsActionsAtOnce()
		{
			var saved = ProgressUtils.Implementation;
			// ResetImplementation installs the default implementation, which runs each action
			// before the call returns, as the log order shows.
			ProgressUtils.ResetImplementation();
			try
			{
				var log = new List<string>();
				ProgressUtils.Execute("title", CancelModes.Cancelable, () => log.Add("execute"));
				ProgressUtils.InvokeNowOrLaterOnUIThread(() => log.Add("now"));
				Assert.Equal(new[] { "execute", "now" }, log);
			}
			finally
			{
				ProgressUtils.Implementation = saved;
			}
		}

		[Fact]
		public void RunInParallel_RethrowsCancellationUnwrapped()
		{
			var seen = new int[3];
			ProgressUtils.RunInParallel(new[] { 0, 1, 2 }, i => seen[i] = i + 1);
			Assert.Equal(new[] { 1, 2, 3 }, seen);
			// A ProgressCancelledException thrown by a body comes out as itself, while any other
			// exception comes out wrapped in AggregateException.
			Assert.Throws<ProgressCancelledException>(() => ProgressUtils.RunInParallel(new[] { 1, 2, 3 }, i =>
			{
				if (i == 2)
					throw new ProgressCancelledException();
			}));
			var e = Assert.Throws<AggregateException>(() => ProgressUtils.RunInParallel(new[] { 1, 2, 3 }, i =>
			{
				if (i == 2)
					throw new InvalidOperationException();
			}));
			Assert.IsType<InvalidOperationException>(e.InnerException);
		}

		[Fact]
		public void BackgroundExecutionCancel_StopsRunningLauncher()
		{
			bool sawCancel = false;
			// The worker polls Progress.Mgr.Cancelled. Cancelling through BackgroundExecution must
			// reach it so that Wait returns true within five seconds.
			using (var launcher = new ProgressLauncher(() =>
			{
				while (!Progress.Mgr.Cancelled)
					Thread.Sleep(10);
				sawCancel = true;
			}, CancelModes.Cancelable))
			{
				launcher.Start();
				Assert.False(launcher.Completed);
				new BackgroundExecution(launcher).Cancel();
				Assert.True(launcher.Wait(5000));
				Assert.True(sawCancel);
			}
		}

		[Fact]
		public void LauncherDisposedWhileRunning_LetsTheWorkerEnd()
		{
			using (var gate = new ManualResetEvent(false))
			{
				// The worker stays blocked on gate until the launcher has been disposed, which
				// checks that disposing mid-run still lets the worker finish.
				var launcher = new ProgressLauncher(() => gate.WaitOne(), CancelModes.Cancelable);
				launcher.Start();
				var worker = launcher.Manager.Thread;
				Assert.False(launcher.Wait(0));
				launcher.Dispose();
				gate.Set();
				Assert.True(worker.Join(5000));
				// The worker signalled its end; the test host hides a worker's crash, so this shows it.
				Assert.True(launcher.Completed);
			}
		}

		[Fact]
		public void AbortableLauncher_WaitThrowsWhenCancelled()
		{
			// In Abortable mode, cancelling the manager makes Wait throw
			// ProgressCancelledException rather than sit out the 30-second sleep.
			using (var launcher = new ProgressLauncher(() => Thread.Sleep(30000), CancelModes.Abortable))
			{
				launcher.Start();
				launcher.Manager.Cancel();
				Assert.Throws<ProgressCancelledException>(() => launcher.Wait(10000));
			}
		}
	}
}
