namespace PtxUtils
{
	/// <summary>How serious the message shown by <see cref="Alert"/> is.</summary>
	[StableAPI]
	public enum AlertLevel
	{
		Information,
		Warning,
		Error
	}

	/// <summary>The buttons that <see cref="Alert"/> offers.</summary>
	[StableAPI]
	public enum AlertButtons
	{
		Ok,
		OkCancel,
		YesNo,
		YesNoCancel
	}

	/// <summary>What the user answered: Positive for Ok or Yes, Negative for No, Cancel for Cancel.</summary>
	[StableAPI]
	public enum AlertResult
	{
		Positive,
		Negative,
		Cancel
	}

	/// <summary>The button of <see cref="Alert"/> that has the focus at first.</summary>
	[StableAPI]
	public enum AlertDefaultButton
	{
		Button1,
		Button2,
		Button3
	}
}
