// Small stand-in for SIL.WritingSystems.IetfLanguageTag, outside code that this library uses but does
// not ship: only TryGetParts, which DefaultLanguageFont calls.
using System.Text.RegularExpressions;

namespace SIL.WritingSystems
{
	public static class IetfLanguageTag
	{
		private static readonly Regex tagRegex = new Regex(
			@"^(?<language>[a-zA-Z]{2,3})(-(?<script>[a-zA-Z]{4}))?(-(?<region>[a-zA-Z]{2}|[0-9]{3}))?" +
			@"(-(?<variant>[a-zA-Z0-9]{1,8}(-[a-zA-Z0-9]{1,8})*))?$");

		/// <summary>
		/// Splits a BCP 47 tag into its language (2-3 letters), script (4 letters), region (2 letters
		/// or 3 digits) and, as variant, the rest; a part that is absent is empty. False for a null,
		/// empty or malformed tag.
		/// </summary>
		public static bool TryGetParts(string langTag, out string language, out string script, out string region,
			out string variant)
		{
			Match m = tagRegex.Match(langTag ?? "");
			language = m.Groups["language"].Value;
			script = m.Groups["script"].Value;
			region = m.Groups["region"].Value;
			variant = m.Groups["variant"].Value;
			return m.Success;
		}
	}
}
