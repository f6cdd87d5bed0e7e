/*
 * Picks a default font for a language tag from two lazily built tables. One table is parsed from
 * an embedded stylesheet of ":lang(...)" rules and keyed by tag; the other is hard-coded and keyed
 * by four-letter script code. GetDefaultFont tries the exact tag first, then the language joined
 * with its implicit script from the SLDR data, then the script alone. SetKnownFonts supplies the
 * installed font names that both tables filter against, and drops both caches so they are rebuilt
 * with that filter on the next lookup. The caches are static fields built without locking.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using SIL.WritingSystems;

namespace PtxUtils.CSS
{
    public class DefaultLanguageFont
    {
        // from css file

        internal const int mediumFontSize = 12;
        internal const int largeFontSize = 14;
        internal const int extraLargeFontSize = 16;
        internal const int doubleExtraLargeFontSize = 18;

        /// <summary>
        /// Keyed by the text inside ":lang(...)" exactly as the stylesheet spells it, with the
        /// default case-sensitive comparer, so only identically written tags hit; null until the
        /// first lookup after each SetKnownFonts.
        /// </summary>
        private static Dictionary<string, FontSettings> fontsByCode;

        /// <summary>
        /// Keyed by script code; built only when a lookup gets as far as the script stage.
        /// </summary>
        private static Dictionary<string, FontSettings> fontsByScript;

        /// <summary>
        /// Installed font names; null or empty means no filtering, so the stylesheet's first listed
        /// family is taken and the script table keeps every name.
        /// </summary>
        private static List<string> knownFonts;

        public static void SetKnownFonts(IEnumerable<string> knownFonts)
        {
            if (knownFonts == null)
                throw new ArgumentNullException("knownFonts");
            // ToList takes a snapshot, so later changes to the caller's sequence do not reach the
            // filter.
            DefaultLanguageFont.knownFonts = knownFonts.ToList();
            // Both tables depend on knownFonts, so they are discarded here rather than patched.
            fontsByCode = null;
            fontsByScript = null;
        }

        public static FontSettings GetDefaultFont(string langId)
        {
            if (string.IsNullOrEmpty(langId))
                return null;

            if (fontsByCode == null)
                fontsByCode = GetFontsByCode();
            
            FontSettings scriptFont;
            // An exact tag match wins before any parsing of the tag.
            if (fontsByCode.TryGetValue(langId, out scriptFont))
                return scriptFont;

            string langCode, scriptCode, region, variant;
            // A tag the parser rejects yields null with no script fallback.
            if (!IetfLanguageTag.TryGetParts(langId, out langCode, out scriptCode, out region, out variant))
                return null;
            // try to return a font setting qualified by the language/script pair
            if (string.IsNullOrEmpty(scriptCode))
            {
                // With no script subtag, the implicit script comes from SLDR; if SLDR is not
                // initialized or knows no such language, the lookup ends with null. For example,
                // "xyz" with implicit script "Latn" tries "xyz-Latn" in the stylesheet table, then
                // "Latn" in the script table.
                SldrLanguageTagInfo info;
                if (!Sldr.IsInitialized || !Sldr.LanguageTags.TryGet(langCode, out info)
                    || string.IsNullOrEmpty(info.ImplicitScriptCode))
                    return null;
                scriptCode = info.ImplicitScriptCode;
                if (fontsByCode.TryGetValue(langCode + "-" + scriptCode, out scriptFont))
                    return scriptFont;
            }
            // A tag that already names a script, such as "xx-Cyrl", skips the language-plus-script
            // retry and goes straight to the script table with "Cyrl".
            if (fontsByScript == null)
                fontsByScript = GetFontsByScript();

            if (!fontsByScript.TryGetValue(scriptCode, out scriptFont))
                return null;

            return scriptFont;
        }

        private static Dictionary<string, FontSettings> GetFontsByScript()
        {
            // Entries with an empty font name still carry a size, so such scripts get a size-only
            // setting.
            var fbs = new Dictionary<string, FontSettings>(50)
                          {
                                { "Latn", new FontSettings("Charis SIL", mediumFontSize, "", "") },
                                { "Grek", new FontSettings("Charis SIL", mediumFontSize, "", "") },
                                { "Cyrl", new FontSettings("Charis SIL", mediumFontSize, "", "") },
                                { "Hebr", new FontSettings("Ezra SIL", mediumFontSize, "", "") },
                                { "Arab", new FontSettings("Scheherazade", extraLargeFontSize, "", "") },
                                { "Armn", new FontSettings("Sylfaen", mediumFontSize, "", "") },
                                { "Geor", new FontSettings("Sylfaen", mediumFontSize, "", "") },
                                { "Syrc", new FontSettings("Jerusalem Serto", extraLargeFontSize, "", "") },

                                { "Deva", new FontSettings("Annapurna SIL", extraLargeFontSize, "", "") },
                                { "Beng", new FontSettings("Vrinda", extraLargeFontSize, "", "") },
                                { "Guru", new FontSettings("Raavi",extraLargeFontSize, "", "") },
                                { "Gujr", new FontSettings("Shruti", extraLargeFontSize, "", "") },
                                { "Orya", new FontSettings("Shruti", extraLargeFontSize, "", "") },
                                { "Taml", new FontSettings("Latha", extraLargeFontSize, "", "") },
                                { "Telu", new FontSettings("Gautami", extraLargeFontSize, "", "") },
                                { "Knda", new FontSettings("Tunga", extraLargeFontSize, "", "") },
                                { "Mlym", new FontSettings("Karthika", extraLargeFontSize, "", "") },
                                { "Sinh", new FontSettings("Iskoola Pota", extraLargeFontSize, "", "") },

                                { "Thai", new FontSettings("", largeFontSize, "", "") },
                                { "Laoo", new FontSettings("", largeFontSize, "", "") },
                                { "Tibt", new FontSettings("", doubleExtraLargeFontSize, "", "") },
                                { "Mymr", new FontSettings("Padauk", extraLargeFontSize, "", "") },
                                { "Ethi", new FontSettings("Abyssinica SIL", mediumFontSize, "", "") },
                                { "Khmr", new FontSettings("Mondulkiri", extraLargeFontSize, "", "") },
                                
                                { "Mong", new FontSettings("Mongolian Baiti", largeFontSize, "", "") },
                                { "Tale", new FontSettings("Tai Heritage Pro", largeFontSize, "", "") },
                                { "Bugi", new FontSettings("", largeFontSize, "", "") }, // Selayar Buginese

                                { "Hans", new FontSettings("SumSun", mediumFontSize, "", "") },
                                { "Hant", new FontSettings("MingLiU", mediumFontSize, "", "") },
                                { "Jpan", new FontSettings("Meiryo", mediumFontSize, "", "") },
                                { "Kore", new FontSettings("Malgun Gothic", mediumFontSize, "", "") },
                                
                                { "Yiii", new FontSettings("Nuosu SIL", mediumFontSize, "", "") }
                          };

            // clear out the values that don't match the known fonts for those that do exist
            if (knownFonts != null && knownFonts.Count > 0)
            {
                // Uninstalled fonts are blanked rather than removed, so the script still returns
                // its size with an empty FontName; mutating through the internal setter is
                // possible because each build creates fresh objects.
                foreach (KeyValuePair<string, FontSettings> pair in fbs.Where(kvp => !string.IsNullOrEmpty(kvp.Value.FontName) && !knownFonts.Contains(kvp.Value.FontName)))
                    pair.Value.FontName = "";
            }

            return fbs;
        }

        private static Dictionary<string, FontSettings> GetFontsByCode()
        {
            // Expects a ":lang(tag)" line followed by property lines up to a closing "}".
            var cf = new Dictionary<string, FontSettings>(2000);
            using var reader =
                new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof (DefaultLanguageFont), "ldml_handMod.css"));
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.StartsWith(":lang(", StringComparison.Ordinal))
                {
                    var end = line.IndexOf(')');
                    if (end > 0)
                    {
                        // For example, ":lang(xx-Latn) {" yields the tag "xx-Latn".
                        string langTag = line.Substring(":lang(".Length, end - ":lang(".Length).Trim();
                        string fontName = null;
                        string features = "";
                        string language = "";
                        // Stays 10 when the rule has no font-size or uses a value other than
                        // "medium" or "large".
                        var fontSize = 10;
                        // At most six lines are read per rule; any further lines fall back to the
                        // outer loop, which ignores them unless they start with ":lang(".
                        for (int i = 0; i < 6; i++)
                        {
                            var paramLine = reader.ReadLine();
                            if (paramLine == null)
                                break;
                            paramLine = paramLine.Trim();
                            if (paramLine == "}")
                                break;
                            var commentStart = paramLine.IndexOf('/');
                            if (commentStart >= 0)
                            {
                                paramLine = paramLine.Substring(0, commentStart).Trim();
                                if (paramLine.Length == 0)
                                    continue;
                            }
                            // Semicolons are removed and the line split on colons; lines without
                            // exactly one colon are ignored. Because parts[0] is not trimmed, the
                            // property name must sit directly before the colon: "font-size:
                            // large;" gives "font-size" and " large".
                            var parts = paramLine.Replace(";", "").Split(':');
                            if (parts.Length == 2)
                            {
                                switch (parts[0])
                                {
                                    case "direction":
                                        // don't care about this anymore
                                        break;
                                    case "font-family":
                                        var testNames = parts[1].Split(',');
                                        // Without known fonts, the first family listed is used
                                        // with its quotes stripped; with known fonts, the first
                                        // installed one is used, and if none is installed fontName
                                        // is null and the rule is dropped.
                                        if (knownFonts == null || knownFonts.Count == 0)
                                            fontName = testNames[0].Trim().Replace("\"", "");
                                        else
                                        {
                                            // select the first available font
                                            fontName = testNames.Select(f => f.Trim().Replace("\"", "")).FirstOrDefault(f => knownFonts.Contains(f));
                                        }
                                        break;
                                    case "font-size":
                                        var fs = parts[1].Trim();
                                        if (fs == "medium")
                                            fontSize = mediumFontSize;
                                        else if (fs == "large")
                                            fontSize = largeFontSize;
                                        break;
                                    case "font-feature-settings":
                                        features = parts[1].Trim();
                                        break;
                                }
                            }
                        }
                        // A later rule with the same tag overwrites an earlier one.
                        if (fontName != null)
                            cf[langTag] = new FontSettings(fontName, fontSize, features, language);
                    }
                }
            }
            return cf;
        }
    }

    /// <summary>
    /// Settings returned for a tag or script. Only FontName can change after construction, and only
    /// from this assembly, which is how the script table blanks uninstalled fonts.
    /// </summary>
    public class FontSettings
    {
        public string FontName { get; internal set; }
        public readonly int FontSize;
        public readonly string FontFeatures;
        public readonly string HtmlLanguage;

        public FontSettings(string name, int size, string features, string language)
        {
            FontName = name;
            FontSize = size;
            FontFeatures = features;
            HtmlLanguage = language;
        }
    }

    /// <summary>
    /// Converts "name=value" feature lists to quoted form. For example, "liga=0, smcp" becomes
    /// "\"liga\" 0,\"smcp\" 1": a feature without "=" gets 1, entries are joined with a bare comma,
    /// and any pieces after a second "=" are ignored.
    /// </summary>
    public static class FontFeatureUtils
    {
        /// <summary>
        /// New syntax has numeric or bool args need to be surrounded by quotes, and
        /// if they were previously implied to be on, it needs one spelled out.
        /// </summary>
        public static string Convert(string oldFontFeatureSyntax)
        {
            // Null or empty input is returned unchanged, which keeps the trailing-comma removal
            // below from running on an empty builder.
            if (String.IsNullOrEmpty(oldFontFeatureSyntax))
                return oldFontFeatureSyntax;

            StringBuilder bldr = new StringBuilder();
            // old syntax was "feat=#, ..."

            string[] features = oldFontFeatureSyntax.Split(',');
            foreach (string oldFeature in features)
            {
                string[] pieces = oldFeature.Trim().Split('=');
                bldr.Append(pieces.Length == 1 ? $"\"{pieces[0]}\" 1" : $"\"{pieces[0]}\" {pieces[1]}");
                bldr.Append(",");
            }
            // remove the last comma
            bldr.Remove(bldr.Length - 1, 1);
            return bldr.ToString();
        }
    }
}
