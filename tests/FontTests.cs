/*
 * Tests font lookup through the registry and font files, the default font chosen for a language
 * tag, the known-fonts filter and font feature conversion. The registry test copies a font from a
 * system path into the fonts folder and undoes all of it in finally. The default-font test expects
 * Sldr to start uninitialized.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using PtxUtils.CSS;
using PtxUtils.Fonts;
using SIL.WritingSystems;
using Xunit;

namespace Tests
{
	public class FontTests
	{
		const string FontsKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts";
		const string FontValue = "DejaVu Sans (TrueType)";

		[Fact]
		public void FontFileFinder_FindsRegisteredFontFile()
		{
			string fontsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
			bool madeFolder = !Directory.Exists(fontsFolder);
			string file = Path.Combine(fontsFolder, "DejaVuSans.ttf");
			Directory.CreateDirectory(fontsFolder);
			File.Copy("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", file, true);
			// The Windows Fonts key maps the display name to a file name. GetFilesForFont finds
			// the file through this entry even with spaces around the name.
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(FontsKey))
				key.SetValue(FontValue, "DejaVuSans.ttf");
			try
			{
				Assert.Equal(new[] { file }, FontFileFinder.Default.GetFilesForFont(" DejaVu Sans "));
				Assert.Empty(FontFileFinder.Default.GetFilesForFont("No Such Font"));
				// A lowercase family name also works and gives a single empty style string.
				Assert.Equal(new[] { "" }, FontFileFinder.Default.GetStylesForFont(new List<string>(), "dejavu sans"));
				Assert.Contains("DejaVu Sans", FontFileReader.ReadTTF(file).FamilyNames);
			}
			finally
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(FontsKey, true))
					key.DeleteValue(FontValue);
				// The fonts folder is removed only if this test created it; otherwise only the
				// copied file is deleted.
				if (madeFolder)
					Directory.Delete(fontsFolder, true);
				else
					File.Delete(file);
			}
		}

		[Fact]
		public void GetDefaultFont_UsesLanguageThenScript()
		{
			// ar-Arab has its own language rule. xyz-Deva has none and falls back to the script's
			// rule, which has a different size. A malformed tag gives null.
			var font = DefaultLanguageFont.GetDefaultFont("ar-Arab");
			Assert.Equal(("Scheherazade New", 14), (font.FontName, font.FontSize));
			font = DefaultLanguageFont.GetDefaultFont("xyz-Deva");
			Assert.Equal(("Annapurna SIL", 16), (font.FontName, font.FontSize));
			Assert.Null(DefaultLanguageFont.GetDefaultFont("no-such-tag!"));

			// a tag without a script needs the implicit script from Sldr
			Assert.False(Sldr.IsInitialized);
			// The tag hi carries no script, so no font is found until Sldr is initialized. After
			// that, the implicit script from Sldr's table selects Annapurna SIL.
			Assert.Null(DefaultLanguageFont.GetDefaultFont("hi"));
			Sldr.Initialize();
			font = DefaultLanguageFont.GetDefaultFont("hi");
			Assert.Equal(("Annapurna SIL", 14), (font.FontName, font.FontSize));
			// rules keyed by language and implicit script, reached with or without a region
			Assert.Equal("Galatia SIL", DefaultLanguageFont.GetDefaultFont("el").FontName);
			Assert.Equal("Galatia SIL", DefaultLanguageFont.GetDefaultFont("el-GR").FontName);
			font = DefaultLanguageFont.GetDefaultFont("my-MM");
			Assert.Equal(("Padauk", 14), (font.FontName, font.FontSize));
			// xyz gets no font, so null.
			Assert.Null(DefaultLanguageFont.GetDefaultFont("xyz"));
		}

		[Fact]
		public void SetKnownFonts_OffersOnlyKnownFonts()
		{
			try
			{
				// With only Mangal known, a font outside the set comes back as an empty name
				// rather than null.
				DefaultLanguageFont.SetKnownFonts(new[] { "Mangal" });
				Assert.Equal("Mangal", DefaultLanguageFont.GetDefaultFont("hi-Deva").FontName);
				Assert.Equal("", DefaultLanguageFont.GetDefaultFont("xyz-Deva").FontName);
				// no known font for ar-Arab: the script's font, which is unknown too
				Assert.Equal("", DefaultLanguageFont.GetDefaultFont("ar-Arab").FontName);
			}
			finally
			{
				// An empty set is passed back afterwards so that tests expecting unfiltered fonts
				// are not affected.
				DefaultLanguageFont.SetKnownFonts(Enumerable.Empty<string>());
			}
		}

		[Fact]
		public void FontFeatureUtils_Convert_QuotesFeatures()
		{
			// A bare feature name gets the value 1. Each name is quoted, and the space after a
			// comma is dropped.
			Assert.Equal("\"liga\" 0,\"smcp\" 1", FontFeatureUtils.Convert("liga=0,smcp"));
			Assert.Equal("\"liga\" 0,\"smcp\" 1", FontFeatureUtils.Convert("liga=0, smcp=1"));
		}
	}
}
