using System.Collections.Generic;

namespace NetLoc
{
	/// <summary>
	/// Gives the localized strings of one <see cref="LocLanguage"/>.
	/// </summary>
	public class Localizer
	{
		public Localizer(LocLanguage language)
		{
			Language = language;
		}

		/// <summary>The language this localizer serves.</summary>
		public LocLanguage Language { get; }

		/// <summary>The localizer in use; null until the program sets one.</summary>
		public static Localizer Current { get; set; }

		/// <summary>
		/// Maps a new key to the old key its translations may still be saved under. Empty until the
		/// program fills it.
		/// </summary>
		public static Dictionary<string, string> NewToOldKeys { get; } = new Dictionary<string, string>();

		/// <summary>
		/// Gets the current localizer's entry for <paramref name="key"/>, or <paramref name="defaultValue"/>
		/// when there is no current localizer or it has no such entry.
		/// </summary>
		public static string Str(string key, string defaultValue)
		{
			return Current?.Language[key] ?? defaultValue;
		}
	}
}
