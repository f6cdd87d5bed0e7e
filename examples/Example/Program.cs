using System;
using System.Collections.Generic;
using System.IO;
using NetLoc;
using PtxUtils;

namespace Example
{
	/// <summary>
	/// Saves a small French localization as XLIFF, reads it back, and shows the differences of two
	/// sentences as HTML. Usage: Example.exe outputFolder "first sentence" "second sentence"
	/// </summary>
	internal static class Program
	{
		private static int Main(string[] args)
		{
			if (args.Length != 3)
			{
				Console.Error.WriteLine("Usage: Example.exe outputFolder \"first sentence\" \"second sentence\"");
				return 1;
			}
			Directory.CreateDirectory(args[0]);

			var french = new LocLanguage { Id = "fr", Name = "Français" };
			french["Menu/File"] = "Fichier";
			french["Menu/Edit"] = "Édition";
			var keys = new List<LocKey> { new LocKey("Menu/File", "File"), new LocKey("Menu/Edit", "Edit") };

			string path = Path.Combine(args[0], "fr.xlf");
			XLiffFileUtils.SaveXLiffFile(path, french, keys, "Example", "1.0");
			Console.WriteLine("Saved " + path);

			LocLanguage read = XLiffFileUtils.ReadLocLanguageData(path);
			Console.WriteLine("Read {0} ({1}):", read.Id, read.Name);
			foreach (var entry in read.Entries)
				Console.WriteLine("  {0} = {1}", entry.Path, entry.Value);

			string firstHtml, secondHtml;
			new StringHtmlDiff().Diff(args[1], args[2], out firstHtml, out secondHtml);
			Console.WriteLine(firstHtml);
			Console.WriteLine(secondHtml);
			return 0;
		}
	}
}
