namespace PtxUtils.L10NSharp
{
	/// <summary>
	/// Do not use directly: Here to support <see cref="PtxUtils.Localization.LocalizationManager"/>
	/// </summary>
	internal class LocalizationManager
	{
		public static bool ReturnOnlyApprovedStrings;
	}
}
