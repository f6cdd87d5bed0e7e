/*
 * Sends every alert through one replaceable static Implementation, so callers can show messages
 * without depending on a UI toolkit. Each Show overload forwards to the protected ShowInternal,
 * and ShowLater forwards to ShowLaterInternal. Until Implementation is assigned, the private
 * NoAlert fallback fails a trace assertion and answers Negative.
 */
using System.ComponentModel;
using System.Diagnostics;
using PtxUtils;

namespace PtxUtils
{
	/// <summary>
	/// Abstraction of MessageBox.Show
	/// </summary>
	[StableAPI]
	public abstract class Alert
	{
		private sealed class NoAlert : Alert
		{
			protected override void ShowLaterInternal(string text, string caption, AlertLevel alertLevel)
			{
				Trace.Fail("Alert implementation not set.");
			}

			protected override AlertResult ShowInternal(IComponent owner, string text, string caption,
				AlertButtons alertButtons, AlertLevel alertLevel, AlertDefaultButton defaultButton, bool showInTaskbar)
			{
				Trace.Fail("Alert implementation not set.");
				// With no implementation set, every request gets a Negative result rather than any
				// positive answer.
				return AlertResult.Negative;
			}
		}

		/// <summary>
		/// Assign this before the first alert. It is a plain static field, so the last assignment
		/// applies to all callers.
		/// </summary>
		[StableAPI]
		public static Alert Implementation = new NoAlert();

		[StableAPI]
		public static AlertResult Show(IComponent owner, string text, string caption = "",
			AlertButtons alertButtons = AlertButtons.Ok,
			AlertLevel alertLevel = AlertLevel.Information,
			AlertDefaultButton defaultButton = AlertDefaultButton.Button1,
			bool showInTaskbar = false)
		{
			return Implementation.ShowInternal(owner, text, caption, alertButtons, alertLevel, defaultButton, showInTaskbar);
		}

		[StableAPI]
		public static AlertResult Show(string text, string caption = "",
					AlertButtons alertButtons = AlertButtons.Ok,
					AlertLevel alertLevel = AlertLevel.Information,
					AlertDefaultButton defaultButton = AlertDefaultButton.Button1, bool showInTaskbar = false)
		{
			// Passing a null owner leaves the choice of parent window to the implementation.
			return Implementation.ShowInternal(null, text, caption, alertButtons, alertLevel, defaultButton, showInTaskbar);
		}

		[StableAPI]
		public static void ShowLater(string text, string caption = "",
			AlertLevel alertLevel = AlertLevel.Information)
		{
			Implementation.ShowLaterInternal(text, caption, alertLevel);
		}

		[StableAPI]
		protected abstract void ShowLaterInternal(string text, string caption, AlertLevel alertLevel);

		[StableAPI]
		protected abstract AlertResult ShowInternal(IComponent owner,string text, string caption, AlertButtons alertButtons,
			AlertLevel alertLevel, AlertDefaultButton defaultButton, bool showInTaskbar);
	}
}
