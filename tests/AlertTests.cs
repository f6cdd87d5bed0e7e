/*
 * Checks that the static Alert.Show and Alert.ShowLater calls reach whatever Alert subclass is
 * installed as Alert.Implementation, and which argument values arrive there.
 */
using System.Collections.Generic;
using System.ComponentModel;
using PtxUtils;
using Xunit;

namespace Tests
{
	public class AlertTests
	{
		private sealed class RecordingAlert : Alert
		{
			public readonly List<string> Calls = new List<string>();

			protected override void ShowLaterInternal(string text, string caption, AlertLevel alertLevel)
			{
				Calls.Add(string.Join("|", "later", text, caption, alertLevel));
			}

			protected override AlertResult ShowInternal(IComponent owner, string text, string caption,
				AlertButtons alertButtons, AlertLevel alertLevel, AlertDefaultButton defaultButton, bool showInTaskbar)
			{
				Calls.Add(string.Join("|", "show", text, caption, alertButtons, alertLevel, defaultButton, showInTaskbar));
				return AlertResult.Positive;
			}
		}

		[Fact]
		public void Show_ReachesCallersImplementation()
		{
			var saved = Alert.Implementation;
			var alert = new RecordingAlert();
			// The previous implementation is saved first and put back in finally, so other tests
			// see the hook they expect.
			Alert.Implementation = alert;
			try
			{
				Assert.Equal(AlertResult.Positive, Alert.Show("Save?", "Title", AlertButtons.YesNo, AlertLevel.Warning));
				Alert.ShowLater("Done");
				// The expected strings show the values the short overloads fill in: Button1 as the
				// default button and no taskbar entry for Show, and an empty caption with
				// Information level for ShowLater.
				Assert.Equal(new[] { "show|Save?|Title|YesNo|Warning|Button1|False", "later|Done||Information" }, alert.Calls);
			}
			finally
			{
				Alert.Implementation = saved;
			}
		}
	}
}
