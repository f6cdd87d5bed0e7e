// Small stand-in for SIL.WritingSystems.Sldr, the locale data server, outside code that this library
// uses but does not ship: only what DefaultLanguageFont calls, with the implicit scripts of a dozen
// languages read from ImplicitScripts.txt (embedded) instead of the server's data.
using System.Collections.Generic;
using System.IO;

namespace SIL.WritingSystems
{
	public static class Sldr
	{
		public static bool IsInitialized { get; private set; }

		public static SldrLanguageTags LanguageTags { get; } = new SldrLanguageTags();

		/// <summary>
		/// Loads the table of languages and their implicit scripts.
		/// </summary>
		public static void Initialize()
		{
			using (var reader = new StreamReader(typeof(Sldr).Assembly.GetManifestResourceStream(
				"SIL.WritingSystems.ImplicitScripts.txt")))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					string[] parts = line.Split(' ');
					if (parts.Length == 2)
						LanguageTags.Infos[parts[0]] = new SldrLanguageTagInfo(parts[1]);
				}
			}
			IsInitialized = true;
		}
	}

	public class SldrLanguageTags
	{
		internal readonly Dictionary<string, SldrLanguageTagInfo> Infos = new Dictionary<string, SldrLanguageTagInfo>();

		public bool TryGet(string languageCode, out SldrLanguageTagInfo info)
		{
			return Infos.TryGetValue(languageCode, out info);
		}
	}

	public class SldrLanguageTagInfo
	{
		public SldrLanguageTagInfo(string implicitScriptCode)
		{
			ImplicitScriptCode = implicitScriptCode;
		}

		public string ImplicitScriptCode { get; }
	}
}
