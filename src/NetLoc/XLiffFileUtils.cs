using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PtxUtils;
using PtxUtils.L10NSharp.XLiffUtils;
using SIL.Extensions;

namespace NetLoc
{
	/// <summary>
	/// Utilities to convert between a <see cref="LocLanguage"/> data structure as it is used internally in
	/// localization management and an XLIFF document.
	/// </summary>
	public class XLiffFileUtils
	{
		#region Constants

		/// <summary>
		/// The file extension used for XLIFF files
		/// </summary>
		public const string xLiffExtension = ".xlf";

		/// <summary>
		/// Prefix of the header note that holds the "Name" of the language being translated.
		/// </summary>
		public const string nameNoteText = "Name: ";

		public static bool IsXLiffFile(string path)
		{
			// Case-insensitive, so "fr.XLF" matches. A path with no extension gives "" and a null
			// path gives null, and neither matches.
			return Path.GetExtension(path)?.ToLowerInvariant() == xLiffExtension;
		}
		#endregion

		#region Read locale data

		/// <summary>
		/// Reads a single language's data from a locale file. Attempts to guess (by file extension) whether the
		/// file is XLIFF or internal format and calls the appropriate reader.
		/// </summary>
		public static LocLanguage ReadLocLanguageData(string filePath)
		{
			// The choice rests only on the extension; the content is not inspected.
			if (IsXLiffFile(filePath))
				return ReadXLiffAsLocLanguageFromFile(filePath);
			
			return LocLanguage.Load(filePath);
		}

		/// <summary>
		/// Reads a single language's data from a reader, the data being in internal format if
		/// xliff is false or in XLIFF format if xliff is true.
		/// </summary>
		public static LocLanguage ReadLocLanguageData(TextReader reader, bool xliff)
		{
			if (xliff)
				return ReadXLiffAsLocLanguageFromString(reader.ReadToEnd());

			return LocLanguage.Load(reader);
		}
		#endregion

		#region Read files

		/// <summary>
		/// Convenience version of <see cref="ReadXLiffAsLocLanguageFromDocument"/>.
		///
		/// Returns null if the <paramref name="xliffPath"/> doesn't exist or can't be read
		/// </summary>
		/// <param name="xliffPath">Path to an XLIFF file</param>
		internal static LocLanguage ReadXLiffAsLocLanguageFromFile(string xliffPath)
		{
			return ReadXLiffAsLocLanguageFromDocument(ReadXLiffFile(xliffPath));
		}

		/// <summary>
		/// Convenience version of <see cref="ReadXLiffAsLocLanguageFromDocument"/>.
		///
		/// Returns null if the <paramref name="xliffData"/> doesn't contain valid XLIFF data
		/// </summary>
		/// <param name="xliffData">An XLIFF formatted string</param>
		public static LocLanguage ReadXLiffAsLocLanguageFromString(string xliffData)
		{
			return ReadXLiffAsLocLanguageFromDocument(XLiffDocument.ReadFromString(xliffData));
		}

		/// <summary>
		/// Converts an <see cref="XLiffDocument"/> to a <see cref="LocLanguage"/> instance
		///
		/// Returns null if the <paramref name="doc"/> file is <c>null</c>
		/// </summary>
		/// <param name="doc">An XLIFF document</param>
		public static LocLanguage ReadXLiffAsLocLanguageFromDocument(XLiffDocument doc)
		{
			if (doc == null)
				return null;
			// Name is null when the document has no "Name: " header note. An English file has no
			// target language, so it reads back as its source language.
			var locLang = new LocLanguage
			{
				Id = doc.File.TargetLang ?? doc.File.SourceLang,
				Name = GetLanguageName(doc),
			};
			var entries = new List<LocLanguageEntry>(doc.File.Body.TranslationsById.Count);
			foreach (var kvp in doc.File.Body.TranslationsById)
			{
				var newEntry = new LocLanguageEntry { Path = kvp.Key, Value = kvp.Value };
				entries.Add(newEntry);
			}
			locLang.Entries = entries.ToArray();
			return locLang;
		}

		/// <summary>
		/// Reads the ids and source values of the translation units of an XLIFF file as <see cref="LocKey"/>s.
		///
		/// Returns an empty list if the <paramref name="xliffPath"/> doesn't exist or can't be read.
		/// </summary>
		public static List<LocKey> ReadXLiffAsLocKeys(string xliffPath)
		{
			var locKeys = new List<LocKey>();
			var doc = ReadXLiffFile(xliffPath);
			if (doc == null)
				return locKeys;

			// Iterate over trans units
			locKeys.Capacity = doc.File.Body.TransUnits.Count;
			foreach (var tu in doc.File.Body.TransUnits)
			{
				var key = new LocKey(tu.Id, tu.Source.Value);

				locKeys.Add(key);
			}
			return locKeys;
		}

		/// <summary>
		/// Convenience version of <see cref="XLiffDocument.Read"/>.
		///
		/// Returns null if the <paramref name="xliffPath"/> doesn't exist or can't be read.
		/// </summary>
		public static XLiffDocument ReadXLiffFile(string xliffPath)
		{
			// A missing file returns null without an open attempt. Read and parse errors also give
			// null, so callers cannot tell the two apart.
			if (!File.Exists(xliffPath))
				return null;
			try
			{
				return XLiffDocument.Read(xliffPath);
			}
			catch (Exception)
			{
				// ignored
			}
			return null;
		}

		#endregion

		#region Save to XLIFF

		/// <summary>
		/// Convert the <paramref name="locLanguage"/>'s data (name and key value pairs) to the XLIFF file format.
		/// This allows for the localized data of an English application to be translated using XLIFF data extraction tools.
		///
		/// When the <see cref="LocLanguage.Id"/> is "en", the language's values are written as the source values
		/// of the XLIFF localization file and no target language is set.
		/// </summary>
		public static void SaveXLiffFile(string filePath, LocLanguage locLanguage, List<LocKey> locKeys, string productName,
			string productVersion)
		{
			var doc = new XLiffDocument();
			// Set header info
			doc.File.SourceLang = "en";
			doc.File.Original = productName;
			doc.File.ProductVersion = productVersion;

			// English gets no target language. Its values overwrite the source values in the loop
			// below.
			if (locLanguage.Id != "en")
			{
				// Set language info
				doc.File.TargetLang = locLanguage.Id;
				SetLanguageName(doc, locLanguage.Name);
			}
			// Set default translation info
			doc.File.Body.TransUnits.Capacity = locKeys.Count;
			// Only the first key per path is written, which keeps unit ids unique. The capacity
			// set above can therefore exceed the final count.
			foreach (var locKey in locKeys.DistinctBy(key => key.Path))
			{
				var transUnit = new TransUnit();
				doc.File.Body.TransUnits.Add(transUnit);

				transUnit.Id = locKey.Path;
				transUnit.Source.Lang = "en";
				transUnit.Source.Value = locKey.DefaultValue;

				var val = locLanguage[locKey.Path];
				string oldKey;
				// With no value under the current path, the mapped old path is tried. Files saved
				// under old keys thus keep their translations.
				if (val == null && Localizer.NewToOldKeys.TryGetValue(locKey.Path, out oldKey))
					val = locLanguage[oldKey];
				// A missing or empty value leaves the unit with just its English source and no
				// target.
				if (string.IsNullOrEmpty(val))
					continue;
				if (locLanguage.Id != "en")
				{
					// Set translation info
					transUnit.Target = new TransUnitVariant();
					transUnit.Target.Value = val;
					transUnit.Target.Lang = locLanguage.Id;
				}
				else
				{
					// Set translation info
					transUnit.Source.Value = val;
				}
			}

			const string backupExtension = ".BAK";
			// The existing file becomes "<path>.BAK", e.g. "fr.xlf.BAK", replacing any earlier
			// backup. Failures are ignored and saving goes on regardless.
			if (File.Exists(filePath))
			{
				var backupFile = filePath + backupExtension;
				if (File.Exists(backupFile))
				{
					ErrorUtils.IgnoreErrors("Not critical to make a backup file.",
						() => File.Delete(backupFile));
				}
				ErrorUtils.IgnoreErrors("Not critical to make a backup file.",
					() => File.Move(filePath, backupFile));
			}
			doc.Save(filePath);
		}

		/// <summary>
		/// Sets the language name on the document in such a way as to be able to retrieve it again
		/// with <see cref="GetLanguageName"/>.
		/// </summary>
		public static void SetLanguageName(XLiffDocument doc, string name)
		{
			if (doc.File.Header == null)
				doc.File.Header = new XLiffHeader();
			// An existing "Name: " note is reused, so repeated calls replace the name instead of
			// adding notes. The prefix match is ordinal and case-sensitive.
			var note = doc.File.Header.Notes.Find(n => n.Text != null &&
				n.Text.StartsWith(nameNoteText, StringComparison.Ordinal));
			if (note == null)
			{
				note = new XLiffNote();
				doc.File.Header.Notes.Add(note);
			}
			note.Text = nameNoteText + name;
		}

		/// <summary>
		/// Retrieves the language name from the document. This will be from a header note that begins
		/// with "Name: " and returns the rest of the text on that note. If no such notes exists, returns <c>null</c>.
		/// </summary>
		public static string GetLanguageName(XLiffDocument doc)
		{
			var note = doc.File.Header?.Notes.Find(n => n.Text != null &&
				n.Text.StartsWith(nameNoteText, StringComparison.Ordinal));
			if (note == null)
				return null;
			// The note "Name: French" gives "French"; the note "Name: " alone gives an empty
			// string.
			return note.Text.Substring(nameNoteText.Length);
		}
		#endregion
	}
}
