using System;
using System.Linq;
using PtxUtils.L10NSharp;

namespace PtxUtils.L10NSharp
{
	/// <summary>
	/// Helpers for working with localized string ids.
	/// </summary>
	internal static class LocalizedStringCache
	{
		/// <summary>
		/// Gets the right-most part of an ID. In dot-notation identifiers, an "id part" is the string of
		/// characters between dots.
		/// </summary>
		public static string GetTerminalIdPart(string id)
		{
			var parts = id.Split('.');
			if (parts.Length <= 0)
				return "";
			return parts.Last();
		}
	}
}
