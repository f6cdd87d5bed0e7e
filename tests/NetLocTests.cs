/*
 * Tests the NetLoc localization pieces: writing and reading XLIFF files, LocLanguage save and
 * load, its indexer, the Localizer lookup and updater, and LocKey's text form. Each test works in
 * its own random temporary folder. Tests that change Localizer.Current, Alert.Implementation or
 * Localizer.NewToOldKeys put the old value back in finally.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NetLoc;
using PtxUtils;
using Xunit;

namespace Tests
{
	public class NetLocTests : IDisposable
	{
		private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public NetLocTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// Records every alert text, and Show answers Negative.
		/// </summary>
		private sealed class RecordingAlert : Alert
		{
			public readonly List<string> Texts = new List<string>();

			protected override void ShowLaterInternal(string text, string caption, AlertLevel alertLevel)
			{
				Texts.Add(text);
			}

			protected override AlertResult ShowInternal(IComponent owner, string text, string caption,
				AlertButtons alertButtons, AlertLevel alertLevel, AlertDefaultButton defaultButton, bool showInTaskbar)
			{
				Texts.Add(text);
				return AlertResult.Negative;
			}
		}

		/// <summary>
		/// Three keys with their English defaults, in the order the trans-units are expected to
		/// appear.
		/// </summary>
		private static readonly List<LocKey> keys = new List<LocKey>
		{
			new LocKey("Menu.Open", "Open"), new LocKey("Menu.Save", "Save"), new LocKey("Menu.Quit", "Quit")
		};

		/// <summary>
		/// Sorts entries by path and joins them as "path=value", so whole languages can be compared
		/// as one string.
		/// </summary>
		private static string Entries(LocLanguage lang)
		{
			return string.Join("|", lang.Entries.OrderBy(e => e.Path).Select(e => e.Path + "=" + e.Value));
		}

		[Fact]
		public void SaveXLiffFile_French_WritesTranslatedUnitsAndReadsBack()
		{
			var path = Path.Combine(dir, "fr.xlf");
			var fr = new LocLanguage { Id = "fr", Name = "French" };
			fr["Menu.Open"] = "Ouvrir";
			fr["Old.Save"] = "Enregistrer";
			File.WriteAllText(path, "old");
			// The French value is stored under an old key. NewToOldKeys maps Menu.Save to that
			// key, so saving finds the translation through the mapping.
			Localizer.NewToOldKeys["Menu.Save"] = "Old.Save";
			try
			{
				XLiffFileUtils.SaveXLiffFile(path, fr, keys, "Prod", "1.0");
			}
			finally
			{
				Localizer.NewToOldKeys.Remove("Menu.Save");
			}

			// Saving over an existing file keeps its previous content as .BAK.
			Assert.Equal("old", File.ReadAllText(path + ".BAK"));
			var root = XDocument.Load(path).Root;
			Assert.Equal(XName.Get("xliff", "urn:oasis:names:tc:xliff:document:1.2"), root.Name);
			Assert.Equal("1.2", (string)root.Attribute("version"));
			var units = XLiffFileUtils.ReadXLiffFile(path).File.Body.TransUnits;
			// Units follow the key order and their sources are the English defaults. The key with
			// no translation shows as "Quit/", with an empty or missing target.
			Assert.Equal(new[] { "Open/Ouvrir", "Save/Enregistrer", "Quit/" },
				units.Select(u => u.Source.Value + "/" + u.Target?.Value));

			var read = XLiffFileUtils.ReadLocLanguageData(path);
			Assert.Equal("fr", read.Id);
			Assert.Equal("French", read.Name);
			// Reading back yields only the translated entries, filed under the new key Menu.Save.
			Assert.Equal("Menu.Open=Ouvrir|Menu.Save=Enregistrer", Entries(read));
		}

		[Fact]
		public void SaveXLiffFile_English_WritesValuesAsSources()
		{
			var path = Path.Combine(dir, "en.xlf");
			var en = new LocLanguage { Id = "en" };
			en["Menu.Open"] = "Open file";
			XLiffFileUtils.SaveXLiffFile(path, en, keys, "Prod", "1.0");

			var doc = XLiffFileUtils.ReadXLiffFile(path);
			// For English no target language and no targets are written. Reading back treats the
			// sources as the values, so all three keys appear, including the edited Open.
			Assert.Null(doc.File.TargetLang);
			Assert.All(doc.File.Body.TransUnits, u => Assert.Null(u.Target));
			var read = XLiffFileUtils.ReadLocLanguageData(path);
			Assert.Equal("en", read.Id);
			Assert.Equal("Menu.Open=Open file|Menu.Quit=Quit|Menu.Save=Save", Entries(read));
		}

		[Fact]
		public void ReadXLiff_GivesKeysOrNullForBadInput()
		{
			var path = Path.Combine(dir, "fr.xlf");
			XLiffFileUtils.SaveXLiffFile(path, new LocLanguage { Id = "fr" }, keys, "Prod", "1.0");
			// ReadXLiffAsLocKeys gives back the same paths and defaults that were saved.
			Assert.Equal(keys.Select(k => k.ToString()), XLiffFileUtils.ReadXLiffAsLocKeys(path).Select(k => k.ToString()));

			var garbled = Path.Combine(dir, "bad.xlf");
			File.WriteAllText(garbled, "<xliff><file");
			// Malformed XML, a missing file and a string that is not XLIFF all give null rather
			// than an exception.
			Assert.Null(XLiffFileUtils.ReadXLiffFile(garbled));
			Assert.Null(XLiffFileUtils.ReadXLiffFile(Path.Combine(dir, "missing.xlf")));
			Assert.Null(XLiffFileUtils.ReadXLiffAsLocLanguageFromString("<Language />"));
		}

		[Fact]
		public void LocLanguage_SaveLoadRoundTripsAndMissingFileAlerts()
		{
			var path = Path.Combine(dir, "fr.xml");
			var lang = new LocLanguage { Id = "fr", Name = "French" };
			lang["Menu\tOpen"] = "Ouvrir";
			lang["Menu.Save"] = "Enregistrer";
			lang.Save(path);
			var loaded = LocLanguage.Load(path);
			Assert.Equal("French", loaded.Name);
			// The tab in the key comes back as a space.
			Assert.Equal("Menu Open=Ouvrir|Menu.Save=Enregistrer", Entries(loaded));

			var alert = new RecordingAlert();
			var old = Alert.Implementation;
			Alert.Implementation = alert;
			try
			{
				var missing = Path.Combine(dir, "missing.xml");
				// Loading a missing file returns null and raises exactly one alert whose text
				// names the path.
				Assert.Null(LocLanguage.Load(missing));
				Assert.Contains(missing, Assert.Single(alert.Texts));
			}
			finally
			{
				Alert.Implementation = old;
			}
		}

		[Fact]
		public void LocLanguage_IndexerReadsTabsAsSpacesAndNullRemoves()
		{
			var lang = new LocLanguage();
			lang["a\tb"] = "x";
			// A tab and a space in the key are treated alike, and setting null removes the entry.
			Assert.Equal("x", lang["a b"]);
			lang["a b"] = null;
			Assert.Null(lang["a\tb"]);
			Assert.Empty(lang.Entries);
		}

		[Fact]
		public void Localizer_StrGivesCurrentEntryOrDefault()
		{
			var lang = new LocLanguage();
			lang["k"] = "v";
			var old = Localizer.Current;
			try
			{
				Localizer.Current = null;
				// With no current Localizer, Str returns the default. With one, it returns the
				// entry, or the default for an unknown key.
				Assert.Equal("d", Localizer.Str("k", "d"));
				Localizer.Current = new Localizer(lang);
				Assert.Equal("v", Localizer.Str("k", "d"));
				Assert.Equal("d", Localizer.Str("other", "d"));
			}
			finally
			{
				Localizer.Current = old;
			}
		}

		[Fact]
		public void SimpleLocUpdater_UpdateRunsActionWithLocalizer()
		{
			var localizer = new Localizer(new LocLanguage());
			Localizer seen = null;
			// Update passes the localizer to the action and returns true.
			Assert.True(new SimpleLocUpdater(l => seen = l).Update(localizer));
			Assert.Same(localizer, seen);
		}

		[Fact]
		public void LocKey_ToStringShowsDefaultThenPath()
		{
			Assert.Equal("Save - Menu.Save", new LocKey("Menu.Save", "Save").ToString());
		}
	}
}
