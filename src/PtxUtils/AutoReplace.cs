namespace PtxUtils
{
	internal static class AutoReplace
	{
		internal static class AutoReplaceEntry
		{
			/// <summary>
			/// Gets the display name for a character's English name. PtxUtils has no localizer of its own
			/// (NetLoc depends on PtxUtils, not the reverse), so this is the English name itself.
			/// </summary>
			public static string GetLocalizedName(string name)
			{
				return name;
			}
		}
	}
}
