/*
 * Maps font names to font files and style names on Windows. It reads the registry's font list
 * once, then parses each listed TrueType or OpenType file's name table for family names. The
 * Default instance caches both the registry list and per-name file lists under a single lock. The
 * registry scan runs inside that lock on first use, so concurrent first callers wait for it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace PtxUtils.Fonts
{
    public abstract class FontFileFinder
    {
        public abstract IEnumerable<string> GetFilesForFont(string fontName);

        public abstract IEnumerable<string> GetStylesForFont(List<string> knownFamilies, string fontName);

        /// <summary>
        /// Initially, use the Windows implementation, though
        /// we may provide different Default implementations on
        /// Linux/Mono
        /// </summary>
        public static FontFileFinder Default = new WinFontFileFinder();

        private class WinFontFileFinder : FontFileFinder
        {
            private static readonly string fontsfolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Fonts);

            /// <summary>
            /// Keyed by trimmed lowercase name; empty results are stored too, so a missing font is
            /// not searched again for the life of the instance.
            /// </summary>
            private readonly Dictionary<string, List<string>> fontNameToFiles = new Dictionary<string, List<string>>(100);

            private List<FontInformation> cachedRegistryFonts;
            private readonly object syncObj = new object();

            private IEnumerable<FontInformation> FontsFromRegistry
            {
                get
                {
                    lock (syncObj)
                    {
                        return cachedRegistryFonts ?? (cachedRegistryFonts = BuildFontInfoList());
                    }
                }
            }

            public override IEnumerable<string> GetFilesForFont(string fontName)
            {
                fontName = fontName.Trim().ToLowerInvariant();

                List<string> files;
                // The lock is released during the search, so two threads may build the same list;
                // both store equal lists, because the registry cache does not change.
                lock (syncObj)
                {
                    if (fontNameToFiles.TryGetValue(fontName, out files))
                        return files;
                }

                files = new List<string>();
                // A file matches when the lookup equals its simple registry name or any family
                // name read from the file, all compared in lowercase.
                foreach (var fi in FontsFromRegistry)
                {
                    // use exact match on the font name (lower)
                    // or look for any family name that also exactly
                    // matches (lower)
                    if (fontName == fi.SimpleNameLower ||
                        fi.FontFamilyNamesLower.Exists(ff => ff == fontName))
                    {
                        files.Add(Path.Combine(fontsfolder, fi.FileName));
                    }
                }

                lock (syncObj)
                    fontNameToFiles[fontName] = files;

                return files;
            }

            public override IEnumerable<string> GetStylesForFont(List<string> knownFamilies, string fontName)
            {
                fontName = fontName.Trim();
                string fontNameLower = fontName.ToLowerInvariant();
                // examine fonts, looking for styles
                foreach (var fi in FontsFromRegistry)
                {
                    // Prefix match on the lowercase registry name, so "foo" also picks up entries
                    // such as "Foo Bold (TrueType)".
                    if (fi.NameLower.StartsWith(fontNameLower, StringComparison.Ordinal))
                    {
                        var regName = fi.Name.Replace(" (TrueType)", "");
                        // For a registry name "Foo Bold Italic (TrueType)" and fontName "Foo",
                        // regName is "Foo Bold Italic" and style is " Bold Italic", keeping the
                        // leading space.
                        var style = Regex.Replace(regName, Regex.Escape(fontName), "", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                        // An entry is skipped when some known family begins with the whole
                        // registry name, ordinal and case-sensitive, for example when "Foo Bold"
                        // is itself listed as a family. Results are produced lazily on each
                        // enumeration.
                        if (!knownFamilies.Any(x => x.StartsWith(regName, StringComparison.Ordinal)))
                            yield return style;
                    }
                }
            }

            private static List<FontInformation> BuildFontInfoList()
            {
                Stopwatch sw = Stopwatch.StartNew();

                StringList fonts = RegistryU.List("hkey_local_machine",
                    @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts", 0);
                var fontList = new List<FontInformation>(fonts.Count);
                foreach (string f in fonts)
                {
                    // Registry values come back as "name=file"; entries without "=" are dropped.
                    string[] splits = f.Split('=');
                    if (splits.Length == 1)
                        continue;
                    string fileName = splits[1];
                    // Only names ending in ttf or otf are kept.
                    if (!fileName.EndsWith("ttf", StringComparison.OrdinalIgnoreCase) &&
                        !fileName.EndsWith("otf", StringComparison.OrdinalIgnoreCase))
                        continue;
                    // make sure no weird chars in font name
                    if (fileName.Any(c => Path.GetInvalidPathChars().Contains(c)))
                        continue;

                    string name = splits[0].Trim();
                    var filePath = Path.Combine(fontsfolder, fileName);
                    // Missing files and files that fail to parse get no family names, so they
                    // match only by their simple registry name.
                    IEnumerable<string> familyNames = File.Exists(filePath)
                        ? ErrorUtils.IgnoreErrors("Font may be corrupt or malformed",
                            () => FontFileReader.ReadTTF(filePath), true)?.FamilyNames
                        : Enumerable.Empty<string>();
                    familyNames = familyNames ?? Enumerable.Empty<string>();
                    fontList.Add(new FontInformation(name, fileName, familyNames));
                }

                sw.Stop();
                Trace.TraceInformation($"Loading information for {fontList.Count} fonts took {sw.ElapsedMilliseconds}ms");
                return fontList;
            }

            private sealed class FontInformation
            {
                private static readonly Regex fontRegEx = new Regex(
                    @"(?<name>(\s|\w)+?)(?<suffix>(Bold|Bold Italic|Italic)?\s?(\(TrueType\)))",
                    RegexOptions.Compiled);

                public readonly string FileName;
                public readonly string SimpleNameLower;
                /// <summary>
                /// Name of the font, e.g. 'Liberation Sans Narrow Bold (TrueType)'
                /// </summary>
                public readonly string Name;
                public readonly string NameLower;
                public readonly List<string> FontFamilyNamesLower;

                public FontInformation(string registryFontName, string fileName, IEnumerable<string> fontFamilyNames)
                {
                    Name = registryFontName;
                    NameLower = Name.ToLowerInvariant();
                    var m = fontRegEx.Match(registryFontName);
                    // The lazy name group stops before an optional style word and the "(TrueType)"
                    // suffix, so "Foo Bold (TrueType)" and "Foo (TrueType)" both give "foo". Names
                    // without that suffix get an empty simple name.
                    SimpleNameLower = m.Success ? m.Groups["name"].Value.Trim().ToLowerInvariant() : "";
                    FileName = fileName;

                    FontFamilyNamesLower = fontFamilyNames.Select(fn => fn.ToLowerInvariant()).ToList();
                }

                public override string ToString()
                {
                    return $"{Name} ({FileName})";
                }
            }
        }
    }
}
