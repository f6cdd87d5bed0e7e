using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using PtxUtils.Text;

namespace PtxUtils
{
	public static class StringUtils
	{
		public const char orcCharacter = '\xFFFC';
		public const char urcCharacter = '\xFFFD';
		public const char ltrMarker = '\x200E';
		public const char rtlMarker = '\x200F';
		public const char ltrEmbedding = '\x202A';
		public const char rtlEmbedding = '\x202B';
		public const char popDirectionFormatting = '\x202C';
		public const char ltrOverride = '\x202D';
		public const char rtlOverride = '\x202E';
		public const char nonBreakingSpace = '\x00A0';
		public const char zeroWidthSpace = '\x200B';
		public const char discretionaryHyphen = '\x00AD';

		private const int cHEB = 0x10000;
		private const int cGRK = 0x20000;
		private const int c2ND = 0x40000;

		private static Dictionary<int, GrkHebSortElement> grkHebSortDictionary;

		static readonly char[] hexDigits = new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
		static readonly char[] hexDigitsLower = new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f' };
		static readonly UnicodeEncoding UE = new UnicodeEncoding();
		static readonly HashAlgorithm hashAlgorithm = MD5.Create();

		/// <summary>
		/// Used in <see cref="IsNonPrintingCharacter"/> to identify non-printing characters that we have identfied manually.
		/// </summary>
		static readonly char[] explicitNonPrinting = new[] {
			'\xAD', // Soft Hyphen
			'\x34F', // Combining Grapheme Joiner
			'\x61C', // Arabic Letter Mark
			'\x2004', // Three-Per-Em Space
			'\x2005', // Four-Per-Em Space
			'\x2006', // Six-Per-Em Space
			'\x2007', // Figure Space
			'\x2008', // Punctuation Space
			'\x202A', // Left-to-Right Embedding
			'\x202B', // Right-to-Left Embedding
			'\x202C', // Pop Directional Formatting
			'\x202D', // Left-To-Right Override
			'\x202E', // Right-To-Left Override
			'\x205F', // Medium Mathematical Space
			'\x2061', // Function Application
			'\x2062', // Invisible Times
			'\x2063', // Invisible Separator
			'\x2064', // Invisible Plus
			'\x2068', // First Strong Isolate
			'\x206A', // Inhibit Symmetric Swapping
			'\x206B', // Activate Symmetric Swapping
			'\x206C', // Inhibit Arabic Form Shaping
			'\x206D', // Activate Arabic Form Shaping
			'\x206E', // National Digit Shapes
			'\x206F', // Nominal Digit Shapes
			'\x2800', // Braille Pattern Blank
			'\x3164', // Hangul Filler
			'\xFE00', // Variation Selector-1
			'\xFE01', // Variation Selector-2
			'\xFE02', // Variation Selector-3
			'\xFE03', // Variation Selector-4
			'\xFE04', // Variation Selector-5
			'\xFE05', // Variation Selector-6
			'\xFE06', // Variation Selector-7
			'\xFE07', // Variation Selector-8
			'\xFE08', // Variation Selector-9
			'\xFE09', // Variation Selector-10
			'\xFE0A', // Variation Selector-11
			'\xFE0B', // Variation Selector-12
			'\xFE0C', // Variation Selector-13
			'\xFE0D', // Variation Selector-14
			'\xFE0E', // Variation Selector-15
			'\xFE0F', // Variation Selector-16
			'\xFFA0', // Halfwidth Hangul Filler
			orcCharacter, // Object replacement character
		};

		public static readonly char[] bidiFormattingChars = new[] {
			ltrMarker, rtlMarker, ltrEmbedding, rtlEmbedding, popDirectionFormatting, ltrOverride, rtlOverride
		};

		static readonly Regex uxxxxRegEx = new Regex(@"\\u[0-9a-fA-F]{4,4}", RegexOptions.Compiled);
		static readonly Regex nonASCIICharacters = new Regex("[^0-9a-zA-Z_ ]", RegexOptions.Compiled);
		static readonly Regex nonASCIICharactersNoSpace = new Regex("[^0-9a-zA-Z_]", RegexOptions.Compiled);
		static readonly Regex multipleSpaces = new Regex(@"\s{2,}", RegexOptions.Compiled);
		static readonly Regex directionMarkers = new Regex(string.Format("[{0}{1}]+", rtlMarker, ltrMarker), RegexOptions.Compiled);
		static readonly Regex anyNonspaceWhitespace = new Regex(@"((?=\p{Zs})[^ ])", RegexOptions.Compiled);

		public static bool ContainsNonSimpleASCII(string str, bool allowSpace)
		{
			if (!allowSpace)
				return nonASCIICharactersNoSpace.IsMatch(str);
			return nonASCIICharacters.IsMatch(str);
		}

		public static string GetNonEmptyString(params string[] strings)
		{
			return strings.FirstOrDefault(s => !string.IsNullOrEmpty(s));
		}

		/// ------------------------------------------------------------------------------------
		public static string ReplaceAll(this string s, IEnumerable<string> toReplaceList, string replaceWith)
		{
			if (string.IsNullOrEmpty(s))
				return s;

			foreach (string str in toReplaceList)
				s = s.Replace(str, replaceWith);

			return s;
		}

		/// ------------------------------------------------------------------------------------
		public static string ReplaceAll(this string s, IEnumerable<char> toReplaceList, char replaceWith)
		{
			if (s == null)
				throw new ArgumentNullException("s");

			var sb = new StringBuilder(s);
			for (int i = 0; i < sb.Length; i++)
			{
				if (toReplaceList.Contains(sb[i]))
					sb[i] = replaceWith;
			}

			return sb.ToString();
		}

		public static string ReplaceInsensitive(this string str, string oldValue, string newValue)
		{
			if (string.IsNullOrEmpty(oldValue))
				throw new ArgumentException("oldValue");
			str = Regex.Replace(str, Regex.Escape(oldValue), newValue.Replace("$", "$$"), RegexOptions.IgnoreCase);
			return str;
		}

		public static string Substring(this string str, string startTag, string endTag,
			int nStartIndex = 0)
		{
			string sResult = str;
			int nIdxStart;

			// Get the start index of the entire XML element
			nIdxStart = sResult.IndexOf(startTag, nStartIndex, StringComparison.OrdinalIgnoreCase);
			if (nIdxStart > -1)
			{
				// Get the end index
				int nIdxEnd = sResult.IndexOf(endTag, nIdxStart + startTag.Length, StringComparison.OrdinalIgnoreCase);
				// If there's text left and if the element is not a self-closing
				// element, get the end of the closing tag
				if (nIdxEnd > -1)
				{
					sResult = sResult.Substring(nIdxStart, nIdxEnd + endTag.Length - nIdxStart);
				}
				else
				{
					// If there's text left and if the element is a self-closing element,
					// get it
					nIdxEnd = sResult.IndexOf("/>", nIdxStart + startTag.Length,
						StringComparison.OrdinalIgnoreCase);
					sResult = nIdxEnd > -1 ? sResult.Substring(nIdxStart, nIdxEnd + 2 - nIdxStart) : "";
				}
			}

			return sResult;
		}

		public static string GetElementText(this string str, string elementName,
			int nStartIndex = 0)
		{
			string xmlResult = "";
			string startTag = string.Format("<{0} ", elementName);
			string endTag = string.Format("</{0}>", elementName);
			// Get the start index of the open tag
			int nIdxStart = str.IndexOf(startTag, nStartIndex, StringComparison.OrdinalIgnoreCase);
			// If we can find the opening tag, there is a result
			if (nIdxStart > -1)
			{
				// Look for self-closing element
				int nIdxEnd = str.IndexOf("/>", nIdxStart + startTag.Length, StringComparison.Ordinal);
				int nIdxClose = str.IndexOf(">", nIdxStart + startTag.Length, StringComparison.Ordinal);
				if (nIdxEnd > -1 && nIdxEnd < nIdxClose)
				{
					xmlResult = str.Substring(nIdxStart, nIdxEnd + 2 - nIdxStart);
				}
				else
				{
					// Get the end index
					nIdxEnd = str.IndexOf(endTag, nIdxStart + startTag.Length, StringComparison.OrdinalIgnoreCase);
					// If there is text left and if the element is not self-closing
					// get the end of the closing tag
					if (nIdxEnd > -1)
					{
						xmlResult = str.Substring(nIdxStart, nIdxEnd + endTag.Length - nIdxStart);
					}
				}
			}
			return xmlResult;
		}

		public static string GetAttributeValue(this string str, string attributeName)
		{
			var xmlResult = "";
			var startTag = string.Format("<{0}>", attributeName);
			var endTag = string.Format("</{0}>", attributeName);
			// Get the start index of the open tag
			int nIdxStart = str.IndexOf(attributeName, StringComparison.OrdinalIgnoreCase);
			// If we can find the opening tag, there is a result
			if (nIdxStart > -1)
			{
				// Get the end index
				int nIdxEnd = str.IndexOf(endTag, nIdxStart + startTag.Length + 1,
					StringComparison.OrdinalIgnoreCase);
				// If there's text left and if the element is not self-closing, remove the
				// closing tag
				if (nIdxEnd > -1)
				{
					xmlResult = str.Substring(nIdxStart, nIdxEnd + endTag.Length - nIdxStart);
				}
				else
				{
					// If there's text left and if the element is a self-closing element,
					// remove the closing slash
					nIdxEnd = str.IndexOf("/>", nIdxStart + startTag.Length + 1,
						StringComparison.OrdinalIgnoreCase);
					xmlResult = nIdxEnd > -1 ? str.Substring(nIdxStart, nIdxEnd + 2 - nIdxStart) : "";
				}
			}
			return xmlResult;
		}

		/// <summary>
		/// Converts the first letter of each word to uppercase.
		/// </summary>
		public static string ConvertToTitleCase(this string s)
		{
			return ConvertToTitleCase(s, CultureInfo.InvariantCulture);
		}

		public static string ConvertToTitleCase(this string s, CultureInfo culture)
		{
			string result = "";
			for (int i = 0; i < s.Length; i++)
			{
				if (i == 0)
				{
					result += char.ToUpper(s[i], culture).ToString();
				}
				else if (char.IsWhiteSpace(s[i - 1]) || s[i - 1] == '(')
				{
					result += char.ToUpper(s[i], culture).ToString();
				}
				else
				{
					result += char.ToLower(s[i], culture).ToString();
				}
			}
			return result;
		}

		public static byte[] ConvertToByteArray(this string s)
		{
			return new UTF8Encoding().GetBytes(s);
		}

		public static string ConvertToString(this byte[] a)
		{
			return new UTF8Encoding().GetString(a);
		}

		public static bool Contains(this string s, char c)
		{
			return s.IndexOf(c) >= 0;
		}

		public static bool StartsWith(this string s, char c)
		{
			return s != null && s.Length > 0 && s[0] == c;
		}

		public static bool EndsWith(this string s, char c)
		{
			return s != null && s.Length > 0 && s[s.Length - 1] == c;
		}

		public static int FastIndexOf(this string s, string toLookFor)
		{
			int maxCheckedIndex = s.Length - toLookFor.Length;
			int nLookForLastIndex = toLookFor.Length - 1;

			for (int i = 0; i <= maxCheckedIndex; i++)
			{
				for (int j = 0; j < toLookFor.Length; j++)
				{
					if (s[i + j] != toLookFor[j])
						break;

					if (j == nLookForLastIndex)
						return i;
				}
			}
			return -1;
		}

		public static int LastIndexOf(this string s, string toLookFor)
		{
			int minCheckedIndex = s.Length - toLookFor.Length;
			int nLookForLastIndex = toLookFor.Length - 1;

			for (int i = minCheckedIndex; i >= 0; i--)
			{
				for (int j = 0; j < toLookFor.Length; j++)
				{
					if (s[i + j] != toLookFor[j])
						break;

					if (j == nLookForLastIndex)
						return i;
				}
			}
			return -1;
		}

		/// ------------------------------------------------------------------------------------
		/// <returns>true if the string contains a pair of surrogate characters</returns>
		public static bool ContainsSurrogatePair(this string s)
		{
			for (int i = 0; i < s.Length; i++)
			{
				if (Char.IsHighSurrogate(s[i]))
					return true;
			}

			return false;
		}

		public static string TrimOld(this string str)
		{
			return Regex.Replace(
				Regex.Replace(str, @"^[\s\uFEFF\u200B]+", ""),
				@"[\s\uFEFF\u200B]+$", "");
		}

		public static string TrimWhiteSpaceAndPunctuation(this string str,
			Func<char, bool> trimCharacterPred = null)
		{
			if (str.Length == 0)
				return str;

			if (trimCharacterPred == null)
				trimCharacterPred = IsWhiteSpaceOrPunctuation;

			int start = 0;
			for (; start < str.Length && trimCharacterPred(str[start]); start++)
			{ }
			int end = str.Length - 1;
			for (; end > start && trimCharacterPred(str[end]); end--)
			{ }
			if (end < start)
				return "";

			return str.Substring(start, end - start + 1);
		}

		/// <summary>
		/// Replaces any whitespace that isn't a normal space with a space.
		/// </summary>
		/// <param name="str">The string to work on</param>
		/// <returns>Copy of <paramref name="str"/> with all eligible whitespaces replaced by spaces</returns>
		public static string NormalizeWhitespace(this string str)
		{
			return anyNonspaceWhitespace.Replace(str, " ");
		}

		private static bool IsWhiteSpaceOrPunctuation(char cc)
		{
			return char.IsWhiteSpace(cc) || char.IsPunctuation(cc);
		}

		public static string TrimEnd(this string str, Func<char, bool> shouldTrim)
		{
			return new string(str.ToCharArray().Reverse().
				SkipWhile<char>(shouldTrim).Reverse().ToArray<char>());
		}

		public static string TrimStart(this string str, Func<char, bool> shouldTrim)
		{
			return new string(str.ToCharArray().
				SkipWhile(shouldTrim).ToArray());
		}

		/// <summary> Just like the normal one, except doesn't crash when the length runs past the end </summary>
		public static string SubstringSafe(this string str, int offset, int length)
		{
			return str.Substring(offset, Math.Min(length, str.Length - offset));
		}

		/// <summary>
		/// Finds the first index of a search string in a string builder starting at
		/// a given index.
		/// </summary>
		/// <param name="toSearchIn"></param>
		/// <returns>Index, or -1 if string not found</returns>
		public static int IndexOf(this StringBuilder toSearchIn, string searchStr,
			int startIndex)
		{
			if (searchStr.Length == 0)
				return startIndex;

			if (toSearchIn.Length <= startIndex)
				throw new ArgumentOutOfRangeException("startIndex");

			int nCurSearchIndex = 0;
			int i = startIndex;
			int nCandidateIndex = startIndex;
			do
			{
				char c = toSearchIn[i];
				char s = searchStr[nCurSearchIndex];
				// if current search character doesn't match current string character, we
				// need to reset our current search to nCurSearchIndex = 0
				if (c != s)
				{
					// New candidate index will be one character further right
					nCandidateIndex++;
					nCurSearchIndex = 0;
					i = nCandidateIndex;
				}
				else
				{
					i++;
					nCurSearchIndex++;
				}

				if (nCurSearchIndex == searchStr.Length)
					return nCandidateIndex;
			} while (i < toSearchIn.Length);

			return -1;
		}

		/// <summary>
		/// Given a string, finds the index of the last valid character (respecting
		/// surrogate pairs).
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static int IndexOfLastChar(this string text)
		{
			if (String.IsNullOrEmpty(text))
				return -1;
			int lastChar = text.Length - 1;
			if (Char.IsLowSurrogate(text[lastChar]))
				lastChar--;
			return lastChar;
		}

		/// <summary>
		/// Finds the first index of a search string in a string builder starting at
		/// a given index, ignoring direction markers.
		/// </summary>
		/// <param name="searchStrLength">return value for the length of the search string in
		/// the actual toSearchIn string, including any direction markers.</param>
		public static int IndexOfIgnoringDirectionMarks(this StringBuilder toSearchIn,
			string searchStr, int startIndex, out int searchStrLength)
		{
			searchStrLength = 0;
			if (searchStr.Length == 0)
				return startIndex;

			if (toSearchIn.Length <= startIndex)
				throw new ArgumentOutOfRangeException("startIndex");

			int nCurSearchIndex = 0;
			int i = startIndex;
			int nCandidateIndex = startIndex;
			do
			{
				char c = toSearchIn[i];
				// Ignore direction markers in the source.
				if (c == rtlMarker || c == ltrMarker)
				{
					i++;
					if (i == toSearchIn.Length)
						break;
					continue;
				}

				char s = searchStr[nCurSearchIndex];
				// Allow direction markers in the search string.
				if (s == rtlMarker || s == ltrMarker)
				{
					nCurSearchIndex++;
					if (nCurSearchIndex == searchStr.Length)
					{
						searchStrLength = i - nCandidateIndex;
						return nCandidateIndex;
					}
					continue;
				}

				// if current search character doesn't match current string character, we
				// need to reset our current search to nCurSearchIndex = 0
				if (c != s)
				{
					// New candidate index will be one character further right
					nCandidateIndex++;
					nCurSearchIndex = 0;
					i = nCandidateIndex;
				}
				else
				{
					i++;
					nCurSearchIndex++;
				}

				if (nCurSearchIndex == searchStr.Length)
				{
					searchStrLength = i - nCandidateIndex;
					return nCandidateIndex;
				}
				if (i == toSearchIn.Length)
					break;
			} while (true);

			return -1;
		}

		public static string LimitLength(string str, int maxLen)
		{
			if (maxLen < 3)
				throw new ArgumentException("maxLen");

			if (str.Length <= maxLen)
				return str;

			return str.Substring(0, maxLen - 3) + "...";
		}

		public static string QuoteNonArgumentBackSlashes(string text)
		{
			var result = new StringBuilder(text.Length + 5);
			for (int i = 0; i < text.Length;)
			{
				var c = text[i];
				if (text[i] == '\\')
				{
					var next = i < text.Length - 1 ? text[i + 1] : '\0';
					if (next == '\\' || char.IsDigit(next) || next == 'r' || next == 'n' || next == 'u')
					{
						result.Append(c);
						result.Append(next);
						i += 2;
						continue;
					}
					result.Append(c);
					result.Append(c);
					i += 1;
					continue;
				}
				result.Append(c);
				i += 1;
			}
			return result.ToString();
		}

		public static string SubstringWithSurrogates(string str, ref int start, ref int length)
		{
			if (str == null)
				throw new ArgumentException("str cannot be null");
			if (start > str.Length)
				throw new ArgumentException("start is past end of string");
			if (start + length > str.Length)
				throw new ArgumentException("start + length exceeds length of string");

			if (length == 0)
				return "";

			// If the start position falls in the middle of a character (or a surrogate
			// pair) then move it back to the beginning of that character.
			int newStart, lastCharLen;
			if (start > 0)
			{
				newStart = CharacterBeforePosition(str, start, out lastCharLen);
				if (newStart + lastCharLen > start)
				{
					start = newStart;
					length++;
				}
			}

			// If the end position falls in the middle of a character (or a surrogate pair)
			// then move it to the beginning of the next character length.
			int finalCharLen;
			if (length > 0 && start + length < str.Length &&
				CharacterBeforePosition(str, start + length, out finalCharLen) + finalCharLen
				> start + length)
			{
				length++;
			}

			return str.Substring(start, length);
		}

		/// <summary>
		/// If the given character position is past the first position, find the beginning
		/// of the previous character, adjusting for surrogate pairs. Returns the position of
		/// the beginning of the previous character and fills out the charLen with the length
		/// of that character.
		/// </summary>
		private static int CharacterBeforePosition(string str, int position, out int charLen)
		{
			int lastChar = 0;
			charLen = 0;
			do
			{
				lastChar += charLen;
				charLen = (CharUnicodeInfo.GetUnicodeCategory(str[lastChar]) == UnicodeCategory.Surrogate ? 2 : 1);
			} while (lastChar + charLen < position);
			return lastChar;
		}

		public static bool IsGuid(string text)
		{
			if (text == null || text.Length != 36)
				return false;
			try
			{
				// ReSharper disable once UnusedVariable
				var guid = new Guid(text);
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		///  This is a very basic sanity check. This method was not intended to try to fully
		///  verify all valid email addresses, as this would require much more complex rules.
		///  Input is not checked for null or blank.</summary>
		/// <param name="emailAddress">email address string to be verified</param>
		/// <returns>boolean indicating if email address is valid or not</returns>
		public static bool IsValidEmail(string emailAddress)
		{
			return emailAddress != "" && Regex.IsMatch(emailAddress,
				@"\b[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]+\b",
				RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// Escape the given string to be able to use it in a URI to access our RESTful API.
		/// This is necessary so that our algorithm can reverse the escaping to get exactly back
		/// to the same string and not lose information. This also adds some extra safety to
		/// help prevent injection attacks for extra security protection.
		/// </summary>
		/// <param name="str"></param>
		public static string EscapeString(string str, char safeChar, params char[] alsoEscape)
		{
			if (str == null)
				return str;
			string escapedStr = str;
			escapedStr = Uri.EscapeDataString(escapedStr);
			escapedStr = escapedStr.Replace("_", "%5F"); // escape our escaping character
			escapedStr = escapedStr.Replace("%20", "_"); // use underscores for spaces

			escapedStr = escapedStr.Replace(@"\", "%5C"); // escape the backslash

			// The safe character will replace '%' at the end, so escape any occurrence of
			// it first.
			if (safeChar != '%')
				escapedStr = escapedStr.Replace(safeChar.ToString(), String.Format("%{0:X2}", (int)safeChar));

			// Escape '!', '~', '*', and '\'' because we will use those as our delimiters.
			escapedStr = escapedStr.Replace("!", "%21");
			escapedStr = escapedStr.Replace("~", "%7E");
			escapedStr = escapedStr.Replace("*", "%2A");
			escapedStr = escapedStr.Replace("'", "%27");
			foreach (char ch in alsoEscape)
				escapedStr = escapedStr.Replace(ch.ToString(), String.Format("%{0:X2}", (int)ch));

			//return escaped data
			if (safeChar != '%')
				escapedStr = escapedStr.Replace('%', safeChar); // replace our end result escape character with what we wanted.
			return escapedStr;
		}

		/// <summary>
		/// Make text which has possibly unsafe characters (e.g. potentially script-injecting
		/// characters) safe so that it may be stored in text which will eventually be
		/// interpreted by code (i.e. escape these characters).
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static string ToSafeText(this string text)
		{
			return EscapeString(text, '#', new [] {'(', ')', '[', ']', '{', '}'});
		}

		/// <summary>
		/// Make text which is safe to be stored in text which will eventually be parsed by
		/// code unsafe, i.e. unescape special characters.
		/// </summary>
		/// <param name="urlSafeText"></param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentNullException"></exception>
		public static string ToUnsafeText(this string urlSafeText)
		{
			return UnescapeString(urlSafeText, '#');
		}

		public static string NormalizeSpaces(this string text)
		{
			if (String.IsNullOrEmpty(text))
				return text;
			return multipleSpaces.Replace(text.Trim(), " ");
		}

		public static string NormalizeSpacesWithoutTrim(this string text)
		{
			if (String.IsNullOrEmpty(text))
				return text;
			return multipleSpaces.Replace(text, " ");
		}

		public static string FastNormalizeSpacesWithoutTrim(this string str, bool allWhitespace = true)
		{
			var sb = new StringBuilder(str.Length);
			bool lastCharWasSpace = false;

			foreach (var cc in str)
			{
				var isSpace = allWhitespace ? char.IsWhiteSpace(cc) : cc == ' ';
				if ((lastCharWasSpace && isSpace))
					continue;

				lastCharWasSpace = isSpace;
				sb.Append(cc);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Reverses <see cref="EscapeString"/>.
		/// </summary>
		public static string UnescapeString(string str, char safeChar)
		{
			return Uri.UnescapeDataString(str.Replace(safeChar, '%').Replace("_", "%20"));
		}

		/// <summary>
		/// Replaces problematic html characters with ASCII versions.
		/// Defaults to not escaping apostrophes for backwards compatibility with usages that rely
		/// on not escaping apostrophes (i.e. tests that rely on this)
		/// </summary>
		/// <param name="html">the html string</param>
		/// <param name="escapeApostrophes">True to escape apostrophes</param>
		/// <returns></returns>
		public static string EscapeHtml(string html, bool escapeApostrophes=false)
		{
			if (html == null)
				return null;
			html = html.Replace("&", "&amp;");
			html = html.Replace("<", "&lt;");
			html = html.Replace(">", "&gt;");
			html = html.Replace("\"", "&quot;");
			if (escapeApostrophes)
				html = html.Replace("\'", "&#39;");
			return html;
		}

		/// <summary>
		/// Replaces escaped ascii html characters with unicode ones.
		/// Defaults to not unescaping apostrophes and non-breaking spaces due to backwards
		/// compatibility with several usages that rely on these to remain escaped.
		/// </summary>
		/// <param name="html">the html string</param>
		/// <param name="unescapeApostrophes">True to unescape apostrophes</param>
		/// <param name="unescapeNonBreakingSpaces">True to unescape non breaking spaces</param>
		/// <returns></returns>
		public static string UnescapeHtml(string html, bool unescapeApostrophes = false, bool unescapeNonBreakingSpaces = false)
		{
			if (html == null)
				return null;
			html = html.Replace("&lt;", "<");
			html = html.Replace("&gt;", ">");
			html = html.Replace("&quot;", "\"");

			//Unescape apostrophes, not done by default for backwards compat.
			if (unescapeApostrophes)
			{
				html = html.Replace("&#39;", "\'");
				html = html.Replace("&apos;", "\'");
			}

			//Unescape the nonBreakingSpace, not done by default for backwards compat.
			if (unescapeNonBreakingSpaces)
				html = html.Replace("&nbsp;", "\u00A0");
			// Last, so that an escaped entity such as "&amp;lt;" gives "&lt;", not "<".
			html = html.Replace("&amp;", "&");
			return html;
		}

		public static string SanitizeHtml(string html)
		{
			return html.Replace("\xA0", "&nbsp;");
		}

		public static string StripHtml(string html)
		{
			return Regex.Replace(html, "<.*?>", string.Empty);
		}


		/// <summary>
		/// Splits the given string into an enumeration of strings splitting around spaces
		/// that aren't in quotation marks and making sure to remove the quotation marks.
		/// This is very useful for splitting strings for the Find query string etc.
		/// </summary>
		/// <param name="stringToSplit">Given string (e.g. "jesus christ" god)</param>
		/// <returns>An enumeration of the split strings (e.g. "jesus christ", god)</returns>
		public static IEnumerable<string> Split(string stringToSplit)
		{
			return Regex.Matches(stringToSplit, @"[\""][^\""]+?[\""]|[^ ]+")
				.Cast<Match>()
				.Select(m => m.Value)
				.Where(x => !string.IsNullOrWhiteSpace(x))
				.Select(x => x.Replace("\"", string.Empty));
		}

		/// <summary>
		/// Takes a string and removes diacritics, i.e. all non-spacing marks left after
		/// decomposing the string with the Unicode normalization form FormD.
		/// </summary>
		/// <param name="stIn">The NFC-normalized string from which to remove diacritics</param>
		/// <returns>A copy of stIn with diacritics removed</returns>
		public static string RemoveDiacritics(string stIn)
		{
			if (string.IsNullOrEmpty(stIn))
				return "";

			string stFormD = stIn.Normalize(NormalizationForm.FormD);
			var sb = new StringBuilder();

			foreach (char ch in stFormD)
			{
				if (ch.GetNonFrameworkDependentUnicodeCategory() != UnicodeCategory.NonSpacingMark)
					sb.Append(ch);
			}

			return sb.ToString().Normalize(NormalizationForm.FormC);
		}

		/// <summary>
		/// Returns only those characters of the input string that are unconditionally Latin letters.
		/// "Unconditionally" means that the Latin letters are not modified with any additional
		/// diacritical marks.Letters that are only Latin based on the apperance will be stripped
		/// out.This is a way to distinguish between (for example) German and English text if we're
		/// only comparing casual resemblances of the text.  For a more formal approach to
		/// identifying language scripts, consult the definitions of Unicode blocks.
		/// </summary>
		/// <param name="s">The string to strip.</param>
		/// <returns>Only the Latin characters of the original string; all others will be stripped.</returns>
		public static string GetRomanLetters(string s)
		{
			var sb = new StringBuilder();
			s = s.Normalize(NormalizationForm.FormD);

			foreach (var ch in s)
			{
				if (ch >= 'A' && ch <= 'Z')
					sb.Append(ch);
				else if (ch >= 'a' && ch <= 'z')
					sb.Append(Char.ToUpperInvariant(ch));
			}

			return sb.ToString();
		}

		/// <summary>
		/// Returns a string consisting of up to the first 8 hexadecimal digits of an MD5 hash of the input string.
		/// </summary>
		public static string FindHash(string s)
		{
			return FindHashHex(s, 8);
		}

		/// <summary>
		/// Replaces any Unicode escapes (e.g. \u1256} with the corresponding unicode character
		/// </summary>
		/// <param name="str">A string that might contain unicode escapes</param>
		/// <returns>The same string but with unicode escapes replaced with actual characters</returns>
		public static string ReplaceUnicodeEscapeCharacters(string str)
		{
			foreach (Match matchChars in uxxxxRegEx.Matches(str))
			{
				str = str.Replace(matchChars.Value, ((char)int.Parse(matchChars.Value.Substring(2), NumberStyles.HexNumber)).ToString());
			}
			return str;
		}

		/// <summary>
		/// Returns a string representation of a hash of the input string, based on its Unicode
		/// code points.
		/// </summary>
		/// <param name="s">Input string to hash</param>
		/// <param name="maxLen">Number of hexadecimal digits to include in the hash</param>
		/// <returns>Hex representation of hashed string</returns>
		public static string FindHashHex(string s, int maxLen)
		{
			var data = UE.GetBytes(s);
			byte[] hash;
			// MD5 isn't thread-safe.
			lock (hashAlgorithm)
				hash = hashAlgorithm.ComputeHash(data);
			var ret = ByteArrToHex(hash);
			if (maxLen > 0 && ret.Length > maxLen)
				return ret.Substring(0, maxLen);
			return ret;
		}

		/// <summary>
		/// Returns a Base64 representation of a hash of the input string, based on its Unicode
		/// code points.
		/// </summary>
		/// <param name="s">Input string to hash</param>
		/// <param name="maxLen">Number of characters to include in the hash</param>
		/// <returns>Base64 representation of hashed string</returns>
		public static string FindHashBase64(string s, int maxLen)
		{
			var data = UE.GetBytes(s);
			byte[] hash;
			// MD5 isn't thread-safe.
			lock (hashAlgorithm)
				hash = hashAlgorithm.ComputeHash(data);
			var ret = Convert.ToBase64String(hash);
			if (maxLen > 0 && ret.Length > maxLen)
				return ret.Substring(0, maxLen);
			return ret;
		}

		/// <summary>
		/// Converts byte array to hex representation.
		/// </summary>
		/// <param name="bytes">Any byte array (not null)</param>
		public static string ByteArrToHex(byte[] bytes, bool lowercase=false)
		{
			var hexDigits = lowercase ? hexDigitsLower : StringUtils.hexDigits;
			var sb = new StringBuilder(bytes.Length * 2);
			foreach (var b in bytes)
			{
				sb.Append(hexDigits[b >> 4]);
				sb.Append(hexDigits[b & 0x0F]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Requires that hexStr pass IsValidHexStr().
		/// </summary>
		public static byte[] HexToByteArr(string hexStr)
		{
			if ((hexStr.Length & 1) != 0)
				throw new ArgumentException("Input must have even number of characters");
			var bytes = new byte[hexStr.Length/2];
			for (int i = 0; i < bytes.Length; i++)
			{
				int b1 = hexStr[i * 2];
				int b2 = hexStr[i * 2 + 1];
				if (!IsValidHexChar(b1) || !IsValidHexChar(b2))
					throw new ArgumentException("String must contain only hexadecimal characters: " + hexStr);
				// The following translates each hex character to its numeric equivalent
				// '8' (0x38) --> 8 (8)
				// 'C' (0x43) --> C (12)
				// 'a' (0x61) --> A (10)
				// Not mathematically optimal, but hopefully fast and simple!
				b1 = (b1 & 0xF) + ((b1 & 0x40) >> 6)*9;
				b2 = (b2 & 0xF) + ((b2 & 0x40) >> 6)*9;
				bytes[i] = (byte) ((b1 << 4) | b2);
			}
			return bytes;
		}

		/// <summary>
		/// Returns true if string is not null or white space, and is an even number of
		/// hexadecimal digits. Note that passing this test is not sufficient to guarantee the
		/// string can be converted by HexToByteArr(). All it tells you is that there are enough
		/// digits and none of them are invalid.
		/// </summary>
		public static bool IsValidHexStr(string hexStr)
		{
			return !string.IsNullOrWhiteSpace(hexStr) && (hexStr.Length & 1) == 0 && hexStr.All(c => IsValidHexChar(c));
		}

		private static bool IsValidHexChar(int c)
		{
			return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
		}

		/// <summary>
		/// Output formats of <see cref="ToHexString"/>.
		/// </summary>
		public enum HexStringFormat
		{
			/// <summary>
			/// Only the hexadecimal code points.
			/// </summary>
			CodepointsOnly,

			/// <summary>
			/// The printable characters followed by their U+ code points.
			/// </summary>
			CharactersAndUPlusCodepoints
		}

		/// <summary>
		/// Identifies the given character as a non-printing character that is understood here.
		/// </summary>
		public static bool IsNonPrintingCharacter(int cc)
		{
			if (cc <= 0xFFFF && explicitNonPrinting.Contains((char)cc))
				return true;

			var unicodeType = CharUnicodeInfoExtensions.GetNonFrameworkDependentUnicodeCategory(cc);
			switch (unicodeType)
			{
				case UnicodeCategory.SpaceSeparator:
					break;
				case UnicodeCategory.Format:
					break; // e.g. FFF9 INTERLINEAR ANNOTATION ANCHOR
				case UnicodeCategory.Control:
					break; // e.g. 000D Carriage Return (CR)
				case UnicodeCategory.LineSeparator:
					break; // e.g. 2028 LS LINE SEPARATOR
				case UnicodeCategory.ParagraphSeparator:
					break;
				case UnicodeCategory.OtherSymbol:
					return cc == 0x2800; // e.g. 2800: U+2800 BRAILLE PATTERN BLANK
				default:
					return false;
			}
			return true;
		}

		public static string GetNameForNonprintingChar(int cc)
		{
			var name = "";
			switch (cc)
			{
				case 0x2003:
					name = AutoReplace.AutoReplaceEntry.GetLocalizedName("Em Space");
					break;
				case 0x2002:
					name = AutoReplace.AutoReplaceEntry.GetLocalizedName("En Space");
					break;
				case 0x00A0:
					name = AutoReplace.AutoReplaceEntry.GetLocalizedName("No-Break Space");
					break;
				case 0x202F:
					name = AutoReplace.AutoReplaceEntry.GetLocalizedName("Narrow No-Break Space");
					break;
				case 0x2009:
					name = AutoReplace.AutoReplaceEntry.GetLocalizedName("Thin Space");
					break;
				case 0x200A:
					name = AutoReplace.AutoReplaceEntry.GetLocalizedName("Hair Space");
					break;
				case 0x3000:
					name = AutoReplace.AutoReplaceEntry.GetLocalizedName("Ideographic Space (CJK)");
					break;
				case 0x200B:
					name = AutoReplace.AutoReplaceEntry.GetLocalizedName("Zero-Width Space");
					break;
				case 0x200C:
					name = AutoReplace.AutoReplaceEntry.GetLocalizedName("Zero-Width Non-Joiner");
					break;
				case 0x200D:
					name = AutoReplace.AutoReplaceEntry.GetLocalizedName("Zero-Width Joiner");
					break;
				case 0x2060:
					name = AutoReplace.AutoReplaceEntry.GetLocalizedName("Word Joiner");
					break;
				case 0x200E:
					name = AutoReplace.AutoReplaceEntry.GetLocalizedName("Left-to-Right Mark");
					break;
				case 0x200F:
					name = AutoReplace.AutoReplaceEntry.GetLocalizedName("Right-to-Left Mark");
					break;
				case 0x2066:
					name = AutoReplace.AutoReplaceEntry.GetLocalizedName("Left-to-Right Isolate");
					break;
				case 0x2067:
					name = AutoReplace.AutoReplaceEntry.GetLocalizedName("Right-to-Left Isolate");
					break;
				case 0x2069:
					name = AutoReplace.AutoReplaceEntry.GetLocalizedName("Pop Directional Isolate");
					break;
			}
			return name;
		}

		/// <summary>
		/// Used ONLY for error reporting when orthography rejects a character and we show what
		/// the characters are.
		/// </summary>
		public static string ToHexString(string input, HexStringFormat format = HexStringFormat.CodepointsOnly, bool keepUnderscore = false)
		{
			String format0;
			switch (format)
			{
				case HexStringFormat.CodepointsOnly:
					format0 = "{0}";
					break;
				case HexStringFormat.CharactersAndUPlusCodepoints:
					format0 = "U+{0}";
					break;
				default:
					throw new ArgumentOutOfRangeException("format", format, null);
			}

			StringBuilder sb = new StringBuilder();
			StringBuilder printing = new StringBuilder();
			if (input.Length > 1 && char.IsHighSurrogate(input[0]))
			{
				var cc = char.ConvertToUtf32(input[0], input[1]);
				if (!IsNonPrintingCharacter(cc))
					printing.Append(input);
				sb.AppendFormat(format0, String.Format("{0,8:X8}", cc));
			}
			else
			{
				foreach (var charr in input)
				{
					if (keepUnderscore && input.Length > 1 && charr == '_')
					{
						if (sb.Length > 0)
							sb.Append(" ");
						sb.Append("_");
						continue;
					}
					var cc = (int)charr;
					cc &= 0xFFFF;
					if (sb.Length > 0)
						sb.Append(" ");
					if (!IsNonPrintingCharacter(charr))
						printing.Append(charr);
					sb.AppendFormat(format0, String.Format("{0,4:X4}", cc));
				}
			}

			if (format == HexStringFormat.CharactersAndUPlusCodepoints && printing.Length > 0)
			{
				return printing + " " + sb;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns the first <paramref name="length"/> hexadecimal digits of the SHA-256 hash
		/// of the UTF-8 encoded string.
		/// </summary>
		public static string GetSha256(string s, int length)
		{
			SHA256Managed crypt = new SHA256Managed();
			string hash = String.Empty;
			foreach (byte bit in crypt.ComputeHash(Encoding.UTF8.GetBytes(s), 0, Encoding.UTF8.GetByteCount(s)))
			{
				hash += bit.ToString("x2");
			}
			return hash.SubstringSafe(0, length);
		}

		/// <summary>
		/// Convert special characters into readable codes.
		/// </summary>
		public static string EscapeText(string text)
		{
			return text.Replace("\\", @"\\")
				.Replace("\n", @"\n")
				.Replace("\r", @"\r");
		}

		public static string FullRegexEscape(string text)
		{
			return Regex.Escape(text)
				.Replace("-", @"\-")
				.Replace("]", @"\]")
				.Replace("}", @"\}")
				.Replace("/", @"\/");
		}

		/// <summary>
		/// Convert special character codes into real characters.
		/// </summary>
		public static string UnescapeText(string text)
		{
			return text.Replace("\\\\", "\\\\z")
				.Replace("\\n", "\n")
				.Replace("\\r", "\r")
				.Replace(@"\\z", @"\");
		}

		/// <summary>
		/// This nice and simple function helps with debugging when doing text normalization.
		/// Since the whitespace characters are invisible, it's hard to see what's going on and
		/// so we replace whitespace with unicode indications which don't naturally occur.
		/// </summary>
		public static string WhiteSpaceToUnicode(string text)
		{
			var result = new StringBuilder();
			foreach (var ch in text)
				if (Char.IsWhiteSpace(ch))
					result.Append(String.Format("[U+{0:X4}]", (int)ch));
				else
					result.Append(ch);
			return result.ToString();
		}

		public static bool HaveWhitespaceDifference(string a, string b, out int whitespaceOffset)
		{
			whitespaceOffset = 0;
			int len = Math.Min(a.Length, b.Length);
			for (var i = 0; i < len; i++)
			{
				if (a[i] != b[i])
				{
					whitespaceOffset = i;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns a new string comparer for the specified culture.
		/// </summary>
		public static IComparer<string> CreateStringComparer(CultureInfo culture)
		{
			return new CultureStringComparer(culture);
		}

		/// <summary>
		/// Returns a new string comparer based on the InvariantCulture.
		/// </summary>
		public static IComparer<string> CreateStringComparer()
		{
			return new CultureStringComparer(CultureInfo.InvariantCulture);
		}

		private class CultureStringComparer : IComparer<string>
		{
			private readonly CultureInfo culture;

			public CultureStringComparer(CultureInfo culture)
			{
				this.culture = culture;
			}

			public int Compare(string x, string y)
			{
				return culture.CompareInfo.Compare(x, y);
			}
		}

		public class NormalizingStringComparer : IEqualityComparer<string>, IComparer<string>
		{
			private NormalizationForm _normalizationForm;

			public NormalizingStringComparer()
			{
				_normalizationForm = NormalizationForm.FormC;
			}

			public NormalizingStringComparer(NormalizationForm normalizationForm)
			{
				_normalizationForm = normalizationForm;
			}

			public bool Equals(string x, string y)
			{
				return x.Normalize(_normalizationForm).Equals(
					y.Normalize(_normalizationForm), StringComparison.Ordinal);
			}

			public int GetHashCode(string obj)
			{
				return obj.Normalize(_normalizationForm).GetHashCode();
			}

			public int Compare(string x, string y)
			{
				return String.Compare(x.Normalize(_normalizationForm),
					y.Normalize(_normalizationForm), StringComparison.Ordinal);
			}
		}

		public class OrdinalStringComparer : IComparer<string>
		{
			public int Compare(string x, string y)
			{
				return string.Compare(x, y, StringComparison.Ordinal);
			}
		}

		/// <returns>the distance between 2 text strings.  0=identical</returns>
		public static int LevenshteinDistance(string s, string t)
		{
			int n = s.Length;
			int m = t.Length;
			int[,] d = new int[n + 1, m + 1];

			// Step 1
			if (n == 0) return m;
			if (m == 0) return n;

			// Step 2
			int i = 0;
			while (i <= n)
			{
				d[i, 0] = i++;
			}

			int j = 0;
			while (j <= m)
			{
				d[0, j] = j++;
			}
			// Step 3
			for (i = 1; i <= n; i++)
			{
				//Step 4
				for (j = 1; j <= m; j++)
				{
					// Step 5
					int cost = (t.Substring(j - 1, 1) == s.Substring(i - 1, 1) ? 0 : 1);

					// Step 6
					d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + cost);
				}
			}
			// Step 7
			return d[n, m];
		}

		readonly static byte[] passwordSalt = Encoding.UTF8.GetBytes("PASSWORD_SALT_PLACEHOLDER");

		public static string EncryptStringToBase64(string s, string password)
		{
			DESCryptoServiceProvider des = new DESCryptoServiceProvider();
			Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, passwordSalt);
			des.IV = pdb.GetBytes(des.BlockSize / 8);
			des.Key = pdb.GetBytes(des.KeySize / 8);

			ICryptoTransform encryptor = des.CreateEncryptor();

			MemoryStream ms = new MemoryStream();

			StreamWriter writer = new StreamWriter(new CryptoStream(ms, encryptor, CryptoStreamMode.Write));
			writer.Write(s);
			writer.Close();

			return Convert.ToBase64String(ms.ToArray());
		}

		public static string DecryptStringFromBase64(string s, string password)
		{
			DESCryptoServiceProvider des = new DESCryptoServiceProvider();
			Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, passwordSalt);
			des.IV = pdb.GetBytes(des.BlockSize / 8);
			des.Key = pdb.GetBytes(des.KeySize / 8);

			ICryptoTransform decryptor = des.CreateDecryptor();

			MemoryStream ms = new MemoryStream(Convert.FromBase64String(s));

			using (des)
			using (StreamReader reader = new StreamReader(new CryptoStream(ms, decryptor, CryptoStreamMode.Read)))
				return reader.ReadToEnd();
		}

		public static int SubsequenceLength(string x, string y)
		{
			int xLen = x.Length;
			int yLen = y.Length;

			int[,] m = new int[xLen + 1, yLen + 1];

			for (int i = 0; i <= xLen; i++)
				m[i, 0] = 0;

			for (int j = 0; j <= yLen; j++)
				m[0, j] = 0;

			for (int i = 1; i <= xLen; i++)
			{
				for (int j = 1; j <= yLen; j++)
				{
					if (x[i - 1] == y[j - 1])
					{
						m[i, j] = m[i - 1, j - 1] + 1;
					}
					else
					{
						m[i, j] = Math.Max(m[i, j - 1], m[i - 1, j]);
					}
				}
			}

			return m[xLen, yLen];
		}

		/// <summary>
		/// See ContextMatcher documentation
		/// </summary>
		public static bool MatchAndReviseContexts(string currentText,
			string contextBefore, string selection, string contextAfter, int positionBefore,
			bool[] okay, bool maintainWordBoundaries, bool adjustForDuplicateSpaces,
			bool allowAtEndOfEditableText, ref string contextBeforeRevised,
			ref string selectionRevised, ref string contextAfterRevised,
			ref int positionBeforeRevised, out int positionAfterRevised)
		{
			var matcher = new ContextMatcher(currentText, contextBefore, selection, contextAfter, okay,
				maintainWordBoundaries, adjustForDuplicateSpaces,
				allowAtEndOfEditableText, positionBefore);
			return matcher.MatchAndRevise(currentText, ref contextBeforeRevised, ref selectionRevised,
				ref contextAfterRevised, okay, ref positionBeforeRevised,
				out positionAfterRevised, adjustForDuplicateSpaces, allowAtEndOfEditableText);
		}

		/// <summary>
		/// Match the contexts without changing them and return the position of the match.
		/// </summary>
		public static bool MatchContexts(string currentText, string contextBefore, string selection, string contextAfter,
			bool[] okay, ref int positionBefore, out int positionAfter)
		{
			var matcher = new ContextMatcher(currentText, contextBefore, selection, contextAfter, okay, false, false,
				false, positionBefore);
			return matcher.Match(out positionBefore, out positionAfter);
		}

		const int c_nMagicFactor = 3; // length of an escape sequence such as "%E2"
		const int c_nMaxEscapePieceSize_DotNet = 32767;
		const int c_nMaxEscapePieceSize_Mono = 32766;

		/// <summary>
		/// Escapes a string of any length by escaping it in pieces, since
		/// Uri.EscapeDataString can't handle very long strings.
		/// </summary>
		/// <param name="stringToEscape"></param>
		/// <returns></returns>
		public static string EscapeLongDataString(string stringToEscape)
		{
			int maxPieceSize = Platform.IsLinux ? c_nMaxEscapePieceSize_Mono : c_nMaxEscapePieceSize_DotNet;
			return EscapeLongDataString(stringToEscape, maxPieceSize);
		}

		internal static string EscapeLongDataString(string stringToEscape, int pieceSize)
		{
			int maxPieceSize = Platform.IsLinux ? c_nMaxEscapePieceSize_Mono : c_nMaxEscapePieceSize_DotNet;
			if (pieceSize > maxPieceSize)
			{
				pieceSize = maxPieceSize;
			}

			string escapedLongData = "";
			int nPiecedIndex;
			int nPieceLength;
			for (nPiecedIndex = 0; nPiecedIndex < stringToEscape.Length - pieceSize; nPiecedIndex += nPieceLength)
			{
				// A piece must not end on the first half of a surrogate pair
				nPieceLength = char.IsHighSurrogate(stringToEscape[nPiecedIndex + pieceSize - 1]) ? pieceSize - 1 : pieceSize;
				escapedLongData += Uri.EscapeDataString(stringToEscape.Substring(nPiecedIndex, nPieceLength));
			}

			// There remains the last piece that is < pieceSize
			if (nPiecedIndex < stringToEscape.Length)
			{
				escapedLongData += Uri.EscapeDataString(stringToEscape.Substring(nPiecedIndex));
			}
			return escapedLongData;
		}

		/// <summary>
		/// Unescapes a string produced by <see cref="EscapeLongDataString(string)"/> in pieces,
		/// making sure no piece ends in the middle of an escape sequence or a multi-byte
		/// UTF-8 character.
		/// </summary>
		/// <param name="stringToUnescape"></param>
		/// <returns></returns>
		public static string UnescapeLongDataString(string stringToUnescape)
		{
			return UnescapeLongDataString(stringToUnescape, c_nMaxEscapePieceSize_DotNet);
		}

		internal static string UnescapeLongDataString(string stringToUnescape, int pieceSize)
		{
			string unescapedLongData = "";
			int nPiecedIndex = 0;
			for (; nPiecedIndex < stringToUnescape.Length - pieceSize; )
			{	// Some pieces might end within an escape sequence. Check the last 3 characters to confirm.
				int nPieceLength = pieceSize - c_nMagicFactor;
				while (true)
				{
					string sLastThreeChars = stringToUnescape.Substring(nPiecedIndex + nPieceLength - c_nMagicFactor, c_nMagicFactor);
					string sNextThreeChars = stringToUnescape.Substring(nPiecedIndex + nPieceLength, c_nMagicFactor);
					if (sLastThreeChars[2] == '%') // piece ends right after a '%'
						nPieceLength--;
					else if (sLastThreeChars[1] == '%') // piece ends in the middle of an escape sequence
						nPieceLength = nPieceLength - 2;
					else if (sNextThreeChars[0] == '%' && sNextThreeChars[1] > '7' && sNextThreeChars[1] < 'C') // next piece starts with a UTF-8 continuation byte
						nPieceLength = nPieceLength - c_nMagicFactor;
					else
						break;
				}
				unescapedLongData += Uri.UnescapeDataString(stringToUnescape.Substring(nPiecedIndex, nPieceLength));

				nPiecedIndex += nPieceLength;
			}

			// Process the last piece of the string
			if (nPiecedIndex < stringToUnescape.Length)
			{
				unescapedLongData += Uri.UnescapeDataString(stringToUnescape.Substring(nPiecedIndex));
			}
			return unescapedLongData;
		}

		/// <summary>
		/// Parses a decimal integer, returning 0 if the string can't be parsed.
		/// </summary>
		public static int ParseDecimalString(string stringToParse)
		{
			int number;
			int.TryParse(stringToParse, out number);
			return number;
		}

		/// <summary>
		/// Convert any vernacular digits to ASCII alphanumerics
		/// </summary>
		public static string ConvertVernacularNumbers(string text)
		{
			var result = new StringBuilder(text);
			for (int i = 0; i < result.Length; i++)
			{
				var ch = result[i];
				if (ch > '9' && Char.IsDigit(ch))
					result[i] = (char)('0' + (int)Char.GetNumericValue(result[i]));
			}
			return result.ToString();
		}

		/// <summary>
		/// Scans the given 'stringToParse' for a string of digits and evaluates that string
		/// as a decimal number.
		/// If stopOnNonDigit is true, the scan stops at the first non-digit character. If
		/// this is false, the scan fails on any character that has no numeric value.
		/// Scanning terminates silently if the end of the string is met.
		/// The result of the evaluation is returned in 'result'.
		/// The function returns true if a number was actually scanned, otherwise it returns false.
		///
		/// This method supports vernacular digits as well as Arabic 0-9
		/// </summary>
		public static bool TryParseVernacularNumber(string stringToParse, bool stopOnNonDigit, out int value)
		{
			value = 0;
			int num = 0;
			int i;
			for (i = 0; i < stringToParse.Length; i++)
			{
				var ch = stringToParse[i];
				if (stopOnNonDigit && !Char.IsDigit(ch))
					break;
				var digit = (int)Char.GetNumericValue(stringToParse[i]);
				if (digit == -1)
					return false;
				num = num * 10 + digit;
			}
			value = num;
			return i > 0;
		}

		/// <summary>
		/// Returns true if the string contains some chars with value > 127 (therefore not ASCII).
		/// </summary>
		/// <param name="stringToCheck"></param>
		/// <returns></returns>
		public static bool ContainsNonAsciiCharacters(string stringToCheck)
		{
			return stringToCheck.Any(c => c > 127);
		}

		private static readonly Dictionary<string, int> hebweb2UnicodeLookup = new Dictionary<string, int>
		{
			{"A", 0x5d0},
			{"B", 0x5d1},
			{"C", 0x5d2},
			{"D", 0x5d3},
			{"E", 0x5d4},
			{"F", 0x5d5},
			{"G", 0x5d6},
			{"H", 0x5d7},
			{"I", 0x5d8},
			{"J", 0x5d9},
			{"K", 0x5da},
			{"L", 0x5db},
			{"M", 0x5dc},
			{"N", 0x5dd},
			{"O", 0x5de},
			{"P", 0x5df},
			{"Q", 0x5e0},
			{"R", 0x5e1},
			{"S", 0x5e2},
			{"T", 0x5e3},
			{"U", 0x5e4},
			{"V", 0x5e5},
			{"W", 0x5e6},
			{"X", 0x5e7},
			{"Y", 0x5e8},
			{"Z", 0x5e9},
			{"t", 0x5c2},
			{"s", 0x5c1},
			{"a", 0x5ea},
			{"i", 0x5b7},
			{"j", 0x5b8},
			{"h", 0x5b6},
			{"g", 0x5b5},
			{"f", 0x5b4},
			{"k", 0x5b9},
			{"m", 0x5bb},
			{"b", 0x5b0},
			{"d", 0x5b2},
			{"c", 0x5b1},
			{"e", 0x5b3},
			{"n", 0x5bc},
			{"p", 0x5be},
			{"~", 0x20},
			{" ", 0x20},
		};

		/// <summary>
		/// Converts a word in HEBWEB transliteration to Unicode Hebrew.
		/// </summary>
		public static string ConvertHEBWEB2Unicode(string tString)
		{
			string retVal = "";
			for (int i = 1; i <= tString.Length; i++)
			{
				string wsStr = tString.Substring(i - 1, 1);
				int codePoint;
				if (!hebweb2UnicodeLookup.TryGetValue(wsStr, out codePoint))
					throw new ArgumentException("Unrecognized character in word " + tString + ": " + wsStr);
				retVal += char.ConvertFromUtf32(codePoint);
			}
			return retVal;
		}

		private struct GrkHebSortElement
		{
			public int CP;
			public bool UC;
			public int[] Key;
		}

		private static GrkHebSortElement[] GrkHebSortElements = new[]
		{
			new GrkHebSortElement { CP = 0x5be, UC = false, Key = new[] { cHEB + 1 } },
			new GrkHebSortElement { CP = 0x5d0, UC = false, Key = new[] { cHEB + 2 } },
			new GrkHebSortElement { CP = 0x5d1, UC = false, Key = new[] { cHEB + 3 } },
			new GrkHebSortElement { CP = 0x5d2, UC = false, Key = new[] { cHEB + 4 } },
			new GrkHebSortElement { CP = 0x5d3, UC = false, Key = new[] { cHEB + 5 } },
			new GrkHebSortElement { CP = 0x5d4, UC = false, Key = new[] { cHEB + 6 } },
			new GrkHebSortElement { CP = 0x5d5, UC = false, Key = new[] { cHEB + 7 } },
			new GrkHebSortElement { CP = 0x5d6, UC = false, Key = new[] { cHEB + 8 } },
			new GrkHebSortElement { CP = 0x5d7, UC = false, Key = new[] { cHEB + 9 } },
			new GrkHebSortElement { CP = 0x5d8, UC = false, Key = new[] { cHEB + 10 } },
			new GrkHebSortElement { CP = 0x5d9, UC = false, Key = new[] { cHEB + 11 } },
			new GrkHebSortElement { CP = 0x5da, UC = false, Key = new[] { cHEB + 12 } },
			new GrkHebSortElement { CP = 0x5db, UC = false, Key = new[] { cHEB + 12 } },
			new GrkHebSortElement { CP = 0x5dc, UC = false, Key = new[] { cHEB + 13 } },
			new GrkHebSortElement { CP = 0x5dd, UC = false, Key = new[] { cHEB + 14 } },
			new GrkHebSortElement { CP = 0x5de, UC = false, Key = new[] { cHEB + 14 } },
			new GrkHebSortElement { CP = 0x5df, UC = false, Key = new[] { cHEB + 15 } },
			new GrkHebSortElement { CP = 0x5e0, UC = false, Key = new[] { cHEB + 15 } },
			new GrkHebSortElement { CP = 0x5e1, UC = false, Key = new[] { cHEB + 16 } },
			new GrkHebSortElement { CP = 0x5e2, UC = false, Key = new[] { cHEB + 17 } },
			new GrkHebSortElement { CP = 0x5e3, UC = false, Key = new[] { cHEB + 18 } },
			new GrkHebSortElement { CP = 0x5e4, UC = false, Key = new[] { cHEB + 18 } },
			new GrkHebSortElement { CP = 0x5e5, UC = false, Key = new[] { cHEB + 19 } },
			new GrkHebSortElement { CP = 0x5e6, UC = false, Key = new[] { cHEB + 19 } },
			new GrkHebSortElement { CP = 0x5e7, UC = false, Key = new[] { cHEB + 20 } },
			new GrkHebSortElement { CP = 0x5e8, UC = false, Key = new[] { cHEB + 21 } },
			new GrkHebSortElement { CP = 0x5e9, UC = false, Key = new[] { cHEB + 22 } },
			new GrkHebSortElement { CP = 0x5ea, UC = false, Key = new[] { cHEB + 24 } },
			new GrkHebSortElement { CP = 0x5b0, UC = false, Key = new[] { c2ND + cHEB + 8 } },
			new GrkHebSortElement { CP = 0x5b1, UC = false, Key = new[] { c2ND + cHEB + 10 } },
			new GrkHebSortElement { CP = 0x5b2, UC = false, Key = new[] { c2ND + cHEB + 9 } },
			new GrkHebSortElement { CP = 0x5b3, UC = false, Key = new[] { c2ND + cHEB + 11 } },
			new GrkHebSortElement { CP = 0x5b4, UC = false, Key = new[] { c2ND + cHEB + 5 } },
			new GrkHebSortElement { CP = 0x5b5, UC = false, Key = new[] { c2ND + cHEB + 3 } },
			new GrkHebSortElement { CP = 0x5b6, UC = false, Key = new[] { c2ND + cHEB + 4 } },
			new GrkHebSortElement { CP = 0x5b7, UC = false, Key = new[] { c2ND + cHEB + 1 } },
			new GrkHebSortElement { CP = 0x5b8, UC = false, Key = new[] { c2ND + cHEB + 2 } },
			new GrkHebSortElement { CP = 0x5b9, UC = false, Key = new[] { c2ND + cHEB + 6 } },
			new GrkHebSortElement { CP = 0x5bb, UC = false, Key = new[] { c2ND + cHEB + 7 } },
			// alpha
			new GrkHebSortElement { CP = 0x3b1, UC = false, Key = new[] { cGRK + 1, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f00, UC = true, Key = new[] { cGRK + 1, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f01, UC = true, Key = new[] { cGRK + 1, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1fb0, UC = true, Key = new[] { cGRK + 1, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1fb1, UC = true, Key = new[] { cGRK + 1, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f02, UC = false, Key = new[] { cGRK + 1, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f03, UC = true, Key = new[] { cGRK + 1, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f70, UC = true, Key = new[] { cGRK + 1, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f04, UC = false, Key = new[] { cGRK + 1, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f05, UC = true, Key = new[] { cGRK + 1, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f71, UC = true, Key = new[] { cGRK + 1, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f06, UC = false, Key = new[] { cGRK + 1, c2ND + 4, c2ND } },
			new GrkHebSortElement { CP = 0x1f07, UC = true, Key = new[] { cGRK + 1, c2ND + 4, c2ND } },
			new GrkHebSortElement { CP = 0x1fb6, UC = true, Key = new[] { cGRK + 1, c2ND + 4, c2ND } },
			new GrkHebSortElement { CP = 0x391, UC = true, Key = new[] { cGRK + 1, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f08, UC = true, Key = new[] { cGRK + 1, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f09, UC = true, Key = new[] { cGRK + 1, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1fb8, UC = true, Key = new[] { cGRK + 1, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1fb9, UC = true, Key = new[] { cGRK + 1, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f0a, UC = true, Key = new[] { cGRK + 1, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f0b, UC = true, Key = new[] { cGRK + 1, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1fba, UC = true, Key = new[] { cGRK + 1, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f0c, UC = true, Key = new[] { cGRK + 1, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f0d, UC = true, Key = new[] { cGRK + 1, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1fbb, UC = true, Key = new[] { cGRK + 1, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f0e, UC = true, Key = new[] { cGRK + 1, c2ND + 4, c2ND } },
			new GrkHebSortElement { CP = 0x1f0f, UC = true, Key = new[] { cGRK + 1, c2ND + 4, c2ND } },
			// alpha iota
			new GrkHebSortElement { CP = 0x1f80, UC = false, Key = new[] { cGRK + 1, c2ND + 9, c2ND + 1 } },
			new GrkHebSortElement { CP = 0x1f81, UC = true, Key = new[] { cGRK + 1, c2ND + 9, c2ND + 1 } },
			new GrkHebSortElement { CP = 0x1fb3, UC = true, Key = new[] { cGRK + 1, c2ND + 9, c2ND + 1 } },
			new GrkHebSortElement { CP = 0x1f82, UC = false, Key = new[] { cGRK + 1, c2ND + 9, c2ND + 2 } },
			new GrkHebSortElement { CP = 0x1f83, UC = true, Key = new[] { cGRK + 1, c2ND + 9, c2ND + 2 } },
			new GrkHebSortElement { CP = 0x1fb2, UC = true, Key = new[] { cGRK + 1, c2ND + 9, c2ND + 2 } },
			new GrkHebSortElement { CP = 0x1f84, UC = false, Key = new[] { cGRK + 1, c2ND + 9, c2ND + 3 } },
			new GrkHebSortElement { CP = 0x1f85, UC = true, Key = new[] { cGRK + 1, c2ND + 9, c2ND + 3 } },
			new GrkHebSortElement { CP = 0x1fb4, UC = true, Key = new[] { cGRK + 1, c2ND + 9, c2ND + 3 } },
			new GrkHebSortElement { CP = 0x1f86, UC = false, Key = new[] { cGRK + 1, c2ND + 9, c2ND + 4 } },
			new GrkHebSortElement { CP = 0x1f87, UC = true, Key = new[] { cGRK + 1, c2ND + 9, c2ND + 4 } },
			new GrkHebSortElement { CP = 0x1fb7, UC = true, Key = new[] { cGRK + 1, c2ND + 9, c2ND + 4 } },
			new GrkHebSortElement { CP = 0x1f88, UC = true, Key = new[] { cGRK + 1, c2ND + 9, c2ND + 1 } },
			new GrkHebSortElement { CP = 0x1f89, UC = true, Key = new[] { cGRK + 1, c2ND + 9, c2ND + 1 } },
			new GrkHebSortElement { CP = 0x1f8a, UC = true, Key = new[] { cGRK + 1, c2ND + 9, c2ND + 2 } },
			new GrkHebSortElement { CP = 0x1f8b, UC = true, Key = new[] { cGRK + 1, c2ND + 9, c2ND + 2 } },
			new GrkHebSortElement { CP = 0x1f8c, UC = true, Key = new[] { cGRK + 1, c2ND + 9, c2ND + 3 } },
			new GrkHebSortElement { CP = 0x1f8d, UC = true, Key = new[] { cGRK + 1, c2ND + 9, c2ND + 3 } },
			new GrkHebSortElement { CP = 0x1f8e, UC = true, Key = new[] { cGRK + 1, c2ND + 9, c2ND + 4 } },
			new GrkHebSortElement { CP = 0x1f8f, UC = true, Key = new[] { cGRK + 1, c2ND + 9, c2ND + 4 } },
			new GrkHebSortElement { CP = 0x1fbc, UC = true, Key = new[] { cGRK + 1, c2ND + 9, c2ND + 4 } },
			// beta, gamma, delta
			new GrkHebSortElement { CP = 0x3b2, UC = false, Key = new[] { cGRK + 2 } },
			new GrkHebSortElement { CP = 0x392, UC = true, Key = new[] { cGRK + 2 } },
			new GrkHebSortElement { CP = 0x3b3, UC = false, Key = new[] { cGRK + 3 } },
			new GrkHebSortElement { CP = 0x393, UC = true, Key = new[] { cGRK + 3 } },
			new GrkHebSortElement { CP = 0x3b4, UC = false, Key = new[] { cGRK + 4 } },
			new GrkHebSortElement { CP = 0x394, UC = true, Key = new[] { cGRK + 4 } },
			// epsilon
			new GrkHebSortElement { CP = 0x3b5, UC = false, Key = new[] { cGRK + 5, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f10, UC = true, Key = new[] { cGRK + 5, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f11, UC = true, Key = new[] { cGRK + 5, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f12, UC = false, Key = new[] { cGRK + 5, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f13, UC = true, Key = new[] { cGRK + 5, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f72, UC = true, Key = new[] { cGRK + 5, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f14, UC = false, Key = new[] { cGRK + 5, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f15, UC = true, Key = new[] { cGRK + 5, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f73, UC = true, Key = new[] { cGRK + 5, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x395, UC = false, Key = new[] { cGRK + 5, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f18, UC = true, Key = new[] { cGRK + 5, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f19, UC = true, Key = new[] { cGRK + 5, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f1a, UC = false, Key = new[] { cGRK + 5, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f1b, UC = true, Key = new[] { cGRK + 5, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1fc8, UC = true, Key = new[] { cGRK + 5, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f1c, UC = false, Key = new[] { cGRK + 5, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f1d, UC = true, Key = new[] { cGRK + 5, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1fc9, UC = true, Key = new[] { cGRK + 5, c2ND + 3, c2ND } },
			// zeta
			new GrkHebSortElement { CP = 0x3b6, UC = false, Key = new[] { cGRK + 6 } },
			new GrkHebSortElement { CP = 0x396, UC = true, Key = new[] { cGRK + 6 } },
			// eta
			new GrkHebSortElement { CP = 0x3b7, UC = false, Key = new[] { cGRK + 7, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f20, UC = true, Key = new[] { cGRK + 7, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f21, UC = true, Key = new[] { cGRK + 7, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f22, UC = false, Key = new[] { cGRK + 7, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f23, UC = true, Key = new[] { cGRK + 7, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f74, UC = true, Key = new[] { cGRK + 7, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f24, UC = false, Key = new[] { cGRK + 7, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f25, UC = true, Key = new[] { cGRK + 7, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f75, UC = true, Key = new[] { cGRK + 7, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f26, UC = false, Key = new[] { cGRK + 7, c2ND + 4, c2ND } },
			new GrkHebSortElement { CP = 0x1f27, UC = true, Key = new[] { cGRK + 7, c2ND + 4, c2ND } },
			new GrkHebSortElement { CP = 0x397, UC = true, Key = new[] { cGRK + 7, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f28, UC = true, Key = new[] { cGRK + 7, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f29, UC = true, Key = new[] { cGRK + 7, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f2a, UC = true, Key = new[] { cGRK + 7, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f2b, UC = true, Key = new[] { cGRK + 7, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1fca, UC = true, Key = new[] { cGRK + 7, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f2c, UC = true, Key = new[] { cGRK + 7, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f2d, UC = true, Key = new[] { cGRK + 7, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1fcb, UC = true, Key = new[] { cGRK + 7, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f2e, UC = true, Key = new[] { cGRK + 7, c2ND + 4, c2ND } },
			new GrkHebSortElement { CP = 0x1f2f, UC = true, Key = new[] { cGRK + 7, c2ND + 4, c2ND } },
			new GrkHebSortElement { CP = 0x1fc6, UC = true, Key = new[] { cGRK + 7, c2ND + 4, c2ND } },
			// eta iota
			new GrkHebSortElement { CP = 0x1f90, UC = false, Key = new[] { cGRK + 7, c2ND + 9, c2ND + 1 } },
			new GrkHebSortElement { CP = 0x1f91, UC = true, Key = new[] { cGRK + 7, c2ND + 9, c2ND + 1 } },
			new GrkHebSortElement { CP = 0x1fc3, UC = true, Key = new[] { cGRK + 7, c2ND + 9, c2ND + 1 } },
			new GrkHebSortElement { CP = 0x1f92, UC = false, Key = new[] { cGRK + 7, c2ND + 9, c2ND + 2 } },
			new GrkHebSortElement { CP = 0x1f93, UC = true, Key = new[] { cGRK + 7, c2ND + 9, c2ND + 2 } },
			new GrkHebSortElement { CP = 0x1fc2, UC = true, Key = new[] { cGRK + 7, c2ND + 9, c2ND + 2 } },
			new GrkHebSortElement { CP = 0x1f94, UC = false, Key = new[] { cGRK + 7, c2ND + 9, c2ND + 3 } },
			new GrkHebSortElement { CP = 0x1f95, UC = true, Key = new[] { cGRK + 7, c2ND + 9, c2ND + 3 } },
			new GrkHebSortElement { CP = 0x1fc4, UC = true, Key = new[] { cGRK + 7, c2ND + 9, c2ND + 3 } },
			new GrkHebSortElement { CP = 0x1f96, UC = false, Key = new[] { cGRK + 7, c2ND + 9, c2ND + 4 } },
			new GrkHebSortElement { CP = 0x1f97, UC = true, Key = new[] { cGRK + 7, c2ND + 9, c2ND + 4 } },
			new GrkHebSortElement { CP = 0x1fc7, UC = true, Key = new[] { cGRK + 7, c2ND + 9, c2ND + 4 } },
			new GrkHebSortElement { CP = 0x1f98, UC = true, Key = new[] { cGRK + 7, c2ND + 9, c2ND + 1 } },
			new GrkHebSortElement { CP = 0x1f99, UC = true, Key = new[] { cGRK + 7, c2ND + 9, c2ND + 1 } },
			new GrkHebSortElement { CP = 0x1fcc, UC = true, Key = new[] { cGRK + 7, c2ND + 9, c2ND + 1 } },
			new GrkHebSortElement { CP = 0x1f9a, UC = true, Key = new[] { cGRK + 7, c2ND + 9, c2ND + 2 } },
			new GrkHebSortElement { CP = 0x1f9b, UC = true, Key = new[] { cGRK + 7, c2ND + 9, c2ND + 2 } },
			new GrkHebSortElement { CP = 0x1f9c, UC = true, Key = new[] { cGRK + 7, c2ND + 9, c2ND + 3 } },
			new GrkHebSortElement { CP = 0x1f9d, UC = true, Key = new[] { cGRK + 7, c2ND + 9, c2ND + 3 } },
			new GrkHebSortElement { CP = 0x1f9e, UC = true, Key = new[] { cGRK + 7, c2ND + 9, c2ND + 4 } },
			new GrkHebSortElement { CP = 0x1f9f, UC = true, Key = new[] { cGRK + 7, c2ND + 9, c2ND + 4 } },
			// theta
			new GrkHebSortElement { CP = 0x3b8, UC = false, Key = new[] { cGRK + 8 } },
			new GrkHebSortElement { CP = 0x398, UC = true, Key = new[] { cGRK + 8 } },
			// iota
			new GrkHebSortElement { CP = 0x3b9, UC = false, Key = new[] { cGRK + 9, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f30, UC = true, Key = new[] { cGRK + 9, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f31, UC = true, Key = new[] { cGRK + 9, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1fd0, UC = true, Key = new[] { cGRK + 9, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1fd1, UC = true, Key = new[] { cGRK + 9, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f32, UC = false, Key = new[] { cGRK + 9, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f33, UC = true, Key = new[] { cGRK + 9, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f76, UC = true, Key = new[] { cGRK + 9, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1fd2, UC = true, Key = new[] { cGRK + 9, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f34, UC = false, Key = new[] { cGRK + 9, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f35, UC = true, Key = new[] { cGRK + 9, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f77, UC = true, Key = new[] { cGRK + 9, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1fd3, UC = true, Key = new[] { cGRK + 9, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f36, UC = false, Key = new[] { cGRK + 9, c2ND + 4, c2ND } },
			new GrkHebSortElement { CP = 0x1f37, UC = true, Key = new[] { cGRK + 9, c2ND + 4, c2ND } },
			new GrkHebSortElement { CP = 0x399, UC = true, Key = new[] { cGRK + 9, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f38, UC = true, Key = new[] { cGRK + 9, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f39, UC = true, Key = new[] { cGRK + 9, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1fd7, UC = true, Key = new[] { cGRK + 9, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1fd8, UC = true, Key = new[] { cGRK + 9, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1fd9, UC = true, Key = new[] { cGRK + 9, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f3a, UC = true, Key = new[] { cGRK + 9, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f3b, UC = true, Key = new[] { cGRK + 9, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1fda, UC = true, Key = new[] { cGRK + 9, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f3c, UC = true, Key = new[] { cGRK + 9, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f3d, UC = true, Key = new[] { cGRK + 9, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1fdb, UC = true, Key = new[] { cGRK + 9, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f3e, UC = true, Key = new[] { cGRK + 9, c2ND + 4, c2ND } },
			new GrkHebSortElement { CP = 0x1f3f, UC = true, Key = new[] { cGRK + 9, c2ND + 4, c2ND } },
			new GrkHebSortElement { CP = 0x1fd6, UC = true, Key = new[] { cGRK + 9, c2ND + 4, c2ND } },
			// kappa, lambda, mu, nu, xi
			new GrkHebSortElement { CP = 0x3ba, UC = false, Key = new[] { cGRK + 10 } },
			new GrkHebSortElement { CP = 0x39a, UC = true, Key = new[] { cGRK + 10 } },
			new GrkHebSortElement { CP = 0x3bb, UC = false, Key = new[] { cGRK + 11 } },
			new GrkHebSortElement { CP = 0x39b, UC = true, Key = new[] { cGRK + 11 } },
			new GrkHebSortElement { CP = 0x3bc, UC = false, Key = new[] { cGRK + 12 } },
			new GrkHebSortElement { CP = 0x39c, UC = true, Key = new[] { cGRK + 12 } },
			new GrkHebSortElement { CP = 0x3bd, UC = false, Key = new[] { cGRK + 13 } },
			new GrkHebSortElement { CP = 0x39d, UC = true, Key = new[] { cGRK + 13 } },
			new GrkHebSortElement { CP = 0x3be, UC = false, Key = new[] { cGRK + 14 } },
			new GrkHebSortElement { CP = 0x39e, UC = true, Key = new[] { cGRK + 14 } },
			// omicron
			new GrkHebSortElement { CP = 0x3bf, UC = false, Key = new[] { cGRK + 15, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f40, UC = true, Key = new[] { cGRK + 15, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f41, UC = true, Key = new[] { cGRK + 15, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f42, UC = false, Key = new[] { cGRK + 15, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f43, UC = true, Key = new[] { cGRK + 15, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f78, UC = true, Key = new[] { cGRK + 15, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f44, UC = false, Key = new[] { cGRK + 15, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f45, UC = true, Key = new[] { cGRK + 15, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f79, UC = true, Key = new[] { cGRK + 15, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x39f, UC = true, Key = new[] { cGRK + 15, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f48, UC = true, Key = new[] { cGRK + 15, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f49, UC = true, Key = new[] { cGRK + 15, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f4a, UC = true, Key = new[] { cGRK + 15, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f4b, UC = true, Key = new[] { cGRK + 15, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1ff8, UC = true, Key = new[] { cGRK + 15, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f4c, UC = true, Key = new[] { cGRK + 15, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f4d, UC = true, Key = new[] { cGRK + 15, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1ff9, UC = true, Key = new[] { cGRK + 15, c2ND + 3, c2ND } },
			// pi
			new GrkHebSortElement { CP = 0x3c0, UC = false, Key = new[] { cGRK + 16 } },
			new GrkHebSortElement { CP = 0x3a0, UC = true, Key = new[] { cGRK + 16 } },
			// rho
			new GrkHebSortElement { CP = 0x3c1, UC = false, Key = new[] { cGRK + 17 } },
			new GrkHebSortElement { CP = 0x1fe4, UC = true, Key = new[] { cGRK + 17 } },
			new GrkHebSortElement { CP = 0x1fe5, UC = true, Key = new[] { cGRK + 17 } },
			new GrkHebSortElement { CP = 0x3a1, UC = true, Key = new[] { cGRK + 17 } },
			new GrkHebSortElement { CP = 0x1fec, UC = true, Key = new[] { cGRK + 17 } },
			// sigma
			new GrkHebSortElement { CP = 0x3c2, UC = false, Key = new[] { cGRK + 18 } },
			new GrkHebSortElement { CP = 0x3c3, UC = true, Key = new[] { cGRK + 18 } },
			new GrkHebSortElement { CP = 0x3a3, UC = true, Key = new[] { cGRK + 18 } },
			// tau
			new GrkHebSortElement { CP = 0x3c4, UC = false, Key = new[] { cGRK + 19 } },
			new GrkHebSortElement { CP = 0x3a4, UC = true, Key = new[] { cGRK + 19 } },
			// upsilon
			new GrkHebSortElement { CP = 0x3c5, UC = false, Key = new[] { cGRK + 20, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f50, UC = true, Key = new[] { cGRK + 20, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f51, UC = true, Key = new[] { cGRK + 20, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1fe0, UC = true, Key = new[] { cGRK + 20, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f52, UC = false, Key = new[] { cGRK + 20, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f53, UC = true, Key = new[] { cGRK + 20, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f7a, UC = true, Key = new[] { cGRK + 20, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1fe2, UC = true, Key = new[] { cGRK + 20, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f54, UC = false, Key = new[] { cGRK + 20, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f55, UC = true, Key = new[] { cGRK + 20, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f7b, UC = true, Key = new[] { cGRK + 20, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1fe3, UC = true, Key = new[] { cGRK + 20, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f56, UC = false, Key = new[] { cGRK + 20, c2ND + 4, c2ND } },
			new GrkHebSortElement { CP = 0x1f57, UC = true, Key = new[] { cGRK + 20, c2ND + 4, c2ND } },
			new GrkHebSortElement { CP = 0x1fe6, UC = true, Key = new[] { cGRK + 20, c2ND + 4, c2ND } },
			new GrkHebSortElement { CP = 0x1fe7, UC = true, Key = new[] { cGRK + 20, c2ND + 4, c2ND } },
			new GrkHebSortElement { CP = 0x3a5, UC = true, Key = new[] { cGRK + 20, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f59, UC = true, Key = new[] { cGRK + 20, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1fe8, UC = true, Key = new[] { cGRK + 20, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1fe9, UC = true, Key = new[] { cGRK + 20, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f5b, UC = true, Key = new[] { cGRK + 20, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1fea, UC = true, Key = new[] { cGRK + 20, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f5d, UC = true, Key = new[] { cGRK + 20, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1feb, UC = true, Key = new[] { cGRK + 20, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f5f, UC = true, Key = new[] { cGRK + 20, c2ND + 4, c2ND } },
			// phi, chi, psi
			new GrkHebSortElement { CP = 0x3c6, UC = false, Key = new[] { cGRK + 21 } },
			new GrkHebSortElement { CP = 0x3a6, UC = true, Key = new[] { cGRK + 21 } },
			new GrkHebSortElement { CP = 0x3c7, UC = false, Key = new[] { cGRK + 22 } },
			new GrkHebSortElement { CP = 0x3a7, UC = true, Key = new[] { cGRK + 22 } },
			new GrkHebSortElement { CP = 0x3c8, UC = false, Key = new[] { cGRK + 23 } },
			new GrkHebSortElement { CP = 0x3a8, UC = true, Key = new[] { cGRK + 23 } },
			// omega
			new GrkHebSortElement { CP = 0x3c9, UC = false, Key = new[] { cGRK + 24, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f60, UC = true, Key = new[] { cGRK + 24, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f61, UC = true, Key = new[] { cGRK + 24, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f62, UC = false, Key = new[] { cGRK + 24, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f63, UC = true, Key = new[] { cGRK + 24, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f7c, UC = true, Key = new[] { cGRK + 24, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f64, UC = false, Key = new[] { cGRK + 24, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f65, UC = true, Key = new[] { cGRK + 24, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f7d, UC = true, Key = new[] { cGRK + 24, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f66, UC = false, Key = new[] { cGRK + 24, c2ND + 4, c2ND } },
			new GrkHebSortElement { CP = 0x1f67, UC = true, Key = new[] { cGRK + 24, c2ND + 4, c2ND } },
			new GrkHebSortElement { CP = 0x1ff6, UC = true, Key = new[] { cGRK + 24, c2ND + 4, c2ND } },
			new GrkHebSortElement { CP = 0x3a9, UC = true, Key = new[] { cGRK + 24, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f68, UC = true, Key = new[] { cGRK + 24, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f69, UC = true, Key = new[] { cGRK + 24, c2ND + 1, c2ND } },
			new GrkHebSortElement { CP = 0x1f6a, UC = true, Key = new[] { cGRK + 24, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f6b, UC = true, Key = new[] { cGRK + 24, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1ffa, UC = true, Key = new[] { cGRK + 24, c2ND + 2, c2ND } },
			new GrkHebSortElement { CP = 0x1f6c, UC = true, Key = new[] { cGRK + 24, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f6d, UC = true, Key = new[] { cGRK + 24, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1ffb, UC = true, Key = new[] { cGRK + 24, c2ND + 3, c2ND } },
			new GrkHebSortElement { CP = 0x1f6e, UC = true, Key = new[] { cGRK + 24, c2ND + 4, c2ND } },
			new GrkHebSortElement { CP = 0x1f6f, UC = true, Key = new[] { cGRK + 24, c2ND + 4, c2ND } },
			// omega iota
			new GrkHebSortElement { CP = 0x1fa0, UC = false, Key = new[] { cGRK + 24, c2ND + 9, c2ND + 1 } },
			new GrkHebSortElement { CP = 0x1fa1, UC = true, Key = new[] { cGRK + 24, c2ND + 9, c2ND + 1 } },
			new GrkHebSortElement { CP = 0x1ff3, UC = true, Key = new[] { cGRK + 24, c2ND + 9, c2ND + 1 } },
			new GrkHebSortElement { CP = 0x1fa2, UC = false, Key = new[] { cGRK + 24, c2ND + 9, c2ND + 2 } },
			new GrkHebSortElement { CP = 0x1fa3, UC = true, Key = new[] { cGRK + 24, c2ND + 9, c2ND + 2 } },
			new GrkHebSortElement { CP = 0x1ff2, UC = true, Key = new[] { cGRK + 24, c2ND + 9, c2ND + 2 } },
			new GrkHebSortElement { CP = 0x1fa4, UC = false, Key = new[] { cGRK + 24, c2ND + 9, c2ND + 3 } },
			new GrkHebSortElement { CP = 0x1fa5, UC = true, Key = new[] { cGRK + 24, c2ND + 9, c2ND + 3 } },
			new GrkHebSortElement { CP = 0x1ff4, UC = true, Key = new[] { cGRK + 24, c2ND + 9, c2ND + 3 } },
			new GrkHebSortElement { CP = 0x1fa6, UC = false, Key = new[] { cGRK + 24, c2ND + 9, c2ND + 4 } },
			new GrkHebSortElement { CP = 0x1fa7, UC = true, Key = new[] { cGRK + 24, c2ND + 9, c2ND + 4 } },
			new GrkHebSortElement { CP = 0x1ff7, UC = true, Key = new[] { cGRK + 24, c2ND + 9, c2ND + 4 } },
			new GrkHebSortElement { CP = 0x1fa8, UC = true, Key = new[] { cGRK + 24, c2ND + 9, c2ND + 1 } },
			new GrkHebSortElement { CP = 0x1fa9, UC = true, Key = new[] { cGRK + 24, c2ND + 9, c2ND + 1 } },
			new GrkHebSortElement { CP = 0x1ffc, UC = true, Key = new[] { cGRK + 24, c2ND + 9, c2ND + 1 } },
			new GrkHebSortElement { CP = 0x1faa, UC = true, Key = new[] { cGRK + 24, c2ND + 9, c2ND + 2 } },
			new GrkHebSortElement { CP = 0x1fab, UC = true, Key = new[] { cGRK + 24, c2ND + 9, c2ND + 2 } },
			new GrkHebSortElement { CP = 0x1fac, UC = true, Key = new[] { cGRK + 24, c2ND + 9, c2ND + 3 } },
			new GrkHebSortElement { CP = 0x1fad, UC = true, Key = new[] { cGRK + 24, c2ND + 9, c2ND + 3 } },
			new GrkHebSortElement { CP = 0x1fae, UC = true, Key = new[] { cGRK + 24, c2ND + 9, c2ND + 4 } },
			new GrkHebSortElement { CP = 0x1faf, UC = true, Key = new[] { cGRK + 24, c2ND + 9, c2ND + 4 } },
		};

		private static void InitializeGrkHebSortDictionary()
		{
			// Filled before it is shared, so another thread never sees a part-filled dictionary.
			var dictionary = new Dictionary<int, GrkHebSortElement>();
			foreach (var element in GrkHebSortElements)
				dictionary[element.CP] = element;
			grkHebSortDictionary = dictionary;
		}

		/// <summary>
		/// Converts a Greek or Hebrew word or phrase to a numeric sort key. Letters give the
		/// primary values; accents, breathings and vowel points give secondary values, which
		/// are added after each word, separated by 0.
		/// </summary>
		public static int[] ConvertGrkHeb2Number(string key)
		{
			if (grkHebSortDictionary == null)
				InitializeGrkHebSortDictionary();

			var primary = new List<int>();
			var secondary = new List<int>();
			for (int i = 0; i < key.Length; i++)
			{
				GrkHebSortElement element;
				if (grkHebSortDictionary.TryGetValue(key[i], out element))
				{
					foreach (int value in element.Key)
					{
						if (value >= c2ND)
							secondary.Add(value);
						else
						{
							primary.Add(value);
							if (IsShin(key, i))
								primary[primary.Count - 1]++;
						}
					}
				}
				else if (key[i] < '\x0590' || key[i] > '\x05FF')
				{
					primary.AddRange(key[i].ToString().ToLower().Normalize(NormalizationForm.FormD).Select(x => (int)x));
				}

				if (GrkHebBreak(i + 1 < key.Length ? key[i + 1] : ' '))
				{
					if (secondary.Count > 0)
					{
						primary.Add(0);
						primary.AddRange(secondary);
						secondary = new List<int>();
					}
					primary.Add(0);
				}
			}
			return primary.ToArray();
		}

		private static bool GrkHebBreak(char cc)
		{
			return cc == ' ' || cc == nonBreakingSpace || cc == '-';
		}

		/// <summary>
		/// Determines if the character at the given index is a shin (as opposed to a sin),
		/// i.e. a shin letter followed (possibly after a dagesh) by a shin dot.
		/// </summary>
		private static bool IsShin(string key, int i)
		{
			if (key[i] != '\x05E9')
				return false;
			i++;
			while (i < key.Length && key[i] == '\x05BC')
				i++;
			return i < key.Length && key[i] == '\x05C1';
		}

		private static readonly Dictionary<int, string> hebrew2BetaSingleCharLookup = new Dictionary<int, string>
		{
			{0x5bd, "-"}, //meteg
			{0x5d0, ")"}, //aleph
			{0x5d1, "B"}, //bet
			{0x5d2, "G"}, //gimel
			{0x5d3, "D"}, //daled
			{0x5d4, "H"}, //he
			{0x5d5, "W"}, //vav
			{0x5d6, "Z"}, //zayin
			{0x5d7, "X"}, //het
			{0x5d8, "+"}, //tet
			{0x5d9, "Y"}, //yod
			{0x5da, "K"}, //final kaf
			{0x5db, "K"}, //kaf
			{0x5dc, "L"}, //lamed
			{0x5dd, "M"}, //final mem
			{0x5de, "M"}, //mem
			{0x5df, "N"}, //final nun
			{0x5e0, "N"}, //nun
			{0x5e1, "S"}, //samek
			{0x5e2, "("}, //ayin
			{0x5e3, "P"}, //final pe
			{0x5e4, "P"}, //pe
			{0x5e5, "C"}, //final tsadi
			{0x5e6, "C"}, //tsadi
			{0x5e7, "Q"}, //qof
			{0x5e8, "R"}, //resh
			{0x5ea, "T"}, //tav
			{0x5b0, ":"}, //Hebrew point sheva
			{0x5b1, ":E"}, //Hebrew point hataf segol
			{0x5b2, ":A"}, //Hebrew point hataf patah
			{0x5b3, ":F"}, //Hebrew point hataf qamats
			{0x5b4, "I"}, //Hebrew point hiriq
			{0x5b5, "\""}, //Hebrew point tsere: "
			{0x5b6, "E"}, //Hebrew point segol
			{0x5b7, "A"}, //Hebrew point patah
			{0x5b8, "F"}, //Hebrew point qamats
			{0x5b9, "O"}, //Hebrew point holam
			{0x5bb, "U"}, //Hebrew point qubuts
			{0x5bc, "."}, //Hebrew point dagesh or mapiq
		};

		/// <summary>
		/// Converts Hebrew text to a Beta Code style transliteration. Characters that can't be
		/// converted become spaces.
		/// </summary>
		/// <param name="tCodeForm"></param>
		/// <returns></returns>
		public static string ConvertHebrew2Beta(string tCodeForm)
		{
			string retVal = "";
			string wsStr;
			for (int i = 1; i <= tCodeForm.Length; i++)
			{
				wsStr = tCodeForm.Substring(i - 1, 1);
				if (wsStr == char.ConvertFromUtf32(0x5e9))
				{
					//Hebrew letter shin
					if (i == tCodeForm.Length)
					{
						wsStr = "#"; // shin as last character
					}
					else if (tCodeForm.Substring(i, 1) == char.ConvertFromUtf32(0x5c2))
					{
						wsStr = "&";
						i++;
					}
					else if (tCodeForm.Substring(i, 1) == char.ConvertFromUtf32(0x5c1))
					{
						wsStr = "$";
						i++;
					}
					else if (tCodeForm.Substring(i, 1) == char.ConvertFromUtf32(0x5bc))
					{
						if (i == tCodeForm.Length - 1)
						{
							wsStr = "#";
							i++;
						}
						else if (tCodeForm.Substring(i + 1, 1) == char.ConvertFromUtf32(0x5c2))
						{
							wsStr = "&";
							i += 2;
						}
						else if (tCodeForm.Substring(i + 1, 1) == char.ConvertFromUtf32(0x5c1))
						{
							wsStr = "$";
							i += 2;
						}
						else
						{
							wsStr = "#";
							i++;
						}
					}
					else
						wsStr = "#"; // shin with no shin or sin dot
				}
				else
				{
					if (!hebrew2BetaSingleCharLookup.TryGetValue(char.ConvertToUtf32(wsStr, 0), out wsStr))
						wsStr = " ";
				}
				retVal += wsStr;
			}
			return retVal;
		}

		private static readonly Dictionary<int, string> syriac2BetaSingleCharLookup = new Dictionary<int, string>
		{
			{0x710, "A"}, //alaph
			{0x711, "A"}, //superscript alaph
			{0x712, "B"}, //beth
			{0x713, "G"}, //gamal
			{0x714, "G"}, //gamal garshuni
			{0x715, "D"}, //dalath
			{0x716, "D"}, //dotless dalath rish
			{0x717, "H"}, //he
			{0x718, "O"}, //waw
			{0x719, "Z"}, //zain
			{0x71a, "K"}, //heth
			{0x71b, ";"}, //teth
			{0x71c, ";"}, //teth garshuni
			{0x71d, "Y"}, //yudh
			{0x71f, "C"}, //kaph
			{0x720, "L"}, //lamadh
			{0x721, "M"}, //mim
			{0x722, "N"}, //nun
			{0x723, "S"}, //semkath
			{0x724, "S"}, //final semkath
			{0x725, "E"}, //e
			{0x726, "I"}, //pe
			{0x727, "I"}, //reversed pe
			{0x728, "/"}, //sadhe
			{0x729, "Q"}, //qaph
			{0x72a, "R"}, //rish
			{0x72b, "W"}, //shin
			{0x72c, "T"}, //taw
		};

		/// <summary>
		/// Converts Syriac text to a Beta Code style transliteration. Characters that can't be
		/// converted are left as they are.
		/// </summary>
		/// <param name="tCodeForm"></param>
		/// <returns></returns>
		public static string ConvertSyriac2Beta(string tCodeForm)
		{
			string retVal = "";
			string wsStr;
			for (int i = 1; i <= tCodeForm.Length; i++)
			{
				wsStr = tCodeForm.Substring(i - 1, 1);
				string wsNew;
				if (syriac2BetaSingleCharLookup.TryGetValue(char.ConvertToUtf32(wsStr, 0), out wsNew))
					wsStr = wsNew;
				retVal += wsStr;
			}
			return retVal;
		}

		private static readonly Dictionary<int, string> greek2BetaSingleCharLookup = new Dictionary<int, string>
		{
			{0x391, "A"}, //alpha
			{0x3b1, "A"}, //alpha
			{0x1f00, "A"}, //alpha
			{0x1f01, "A"}, //alpha
			{0x1f02, "A"}, //alpha
			{0x1f03, "A"}, //alpha
			{0x1f04, "A"}, //alpha
			{0x1f05, "A"}, //alpha
			{0x1f06, "A"}, //alpha
			{0x1f07, "A"}, //alpha
			{0x1f08, "A"}, //alpha
			{0x1f09, "A"}, //alpha
			{0x1f0a, "A"}, //alpha
			{0x1f0b, "A"}, //alpha
			{0x1f0c, "A"}, //alpha
			{0x1f0d, "A"}, //alpha
			{0x1f0e, "A"}, //alpha
			{0x1f0f, "A"}, //alpha
			{0x1f70, "A"}, //alpha
			{0x1f71, "A"}, //alpha
			{0x1fb0, "A"}, //alpha
			{0x1fb1, "A"}, //alpha
			{0x1fb6, "A"}, //alpha
			{0x1fb8, "A"}, //alpha
			{0x1fb9, "A"}, //alpha
			{0x1fba, "A"}, //alpha
			{0x1fbb, "A"}, //alpha
			{0x1f80, "AI"}, //alpha iota
			{0x1f81, "AI"}, //alpha iota
			{0x1f82, "AI"}, //alpha iota
			{0x1f83, "AI"}, //alpha iota
			{0x1f84, "AI"}, //alpha iota
			{0x1f85, "AI"}, //alpha iota
			{0x1f86, "AI"}, //alpha iota
			{0x1f87, "AI"}, //alpha iota
			{0x1f88, "AI"}, //alpha iota
			{0x1f89, "AI"}, //alpha iota
			{0x1f8a, "AI"}, //alpha iota
			{0x1f8b, "AI"}, //alpha iota
			{0x1f8c, "AI"}, //alpha iota
			{0x1f8d, "AI"}, //alpha iota
			{0x1f8e, "AI"}, //alpha iota
			{0x1f8f, "AI"}, //alpha iota
			{0x1fb2, "AI"}, //alpha iota
			{0x1fb3, "AI"}, //alpha iota
			{0x1fb4, "AI"}, //alpha iota
			{0x1fb7, "AI"}, //alpha iota
			{0x1fbc, "AI"}, //alpha iota
			{0x392, "B"}, //beta
			{0x3b2, "B"}, //beta
			{0x393, "G"}, //gamma
			{0x3b3, "G"}, //gamma
			{0x394, "D"}, //delta
			{0x3b4, "D"}, //delta
			{0x395, "E"}, //epsilon
			{0x3b5, "E"}, //epsilon
			{0x1f10, "E"}, //epsilon
			{0x1f11, "E"}, //epsilon
			{0x1f12, "E"}, //epsilon
			{0x1f13, "E"}, //epsilon
			{0x1f14, "E"}, //epsilon
			{0x1f15, "E"}, //epsilon
			{0x1f18, "E"}, //epsilon
			{0x1f19, "E"}, //epsilon
			{0x1f1a, "E"}, //epsilon
			{0x1f1b, "E"}, //epsilon
			{0x1f1c, "E"}, //epsilon
			{0x1f1d, "E"}, //epsilon
			{0x1f72, "E"}, //epsilon
			{0x1f73, "E"}, //epsilon
			{0x1fc8, "E"}, //epsilon
			{0x1fc9, "E"}, //epsilon
			{0x396, "Z"}, //zeta
			{0x3b6, "Z"}, //zeta
			{0x397, "H"}, //eta
			{0x3b7, "H"}, //eta
			{0x1f20, "H"}, //eta
			{0x1f21, "H"}, //eta
			{0x1f22, "H"}, //eta
			{0x1f23, "H"}, //eta
			{0x1f24, "H"}, //eta
			{0x1f25, "H"}, //eta
			{0x1f26, "H"}, //eta
			{0x1f27, "H"}, //eta
			{0x1f28, "H"}, //eta
			{0x1f29, "H"}, //eta
			{0x1f2a, "H"}, //eta
			{0x1f2b, "H"}, //eta
			{0x1f2c, "H"}, //eta
			{0x1f2d, "H"}, //eta
			{0x1f2e, "H"}, //eta
			{0x1f2f, "H"}, //eta
			{0x1f74, "H"}, //eta
			{0x1f75, "H"}, //eta
			{0x1fc6, "H"}, //eta
			{0x1fca, "H"}, //eta
			{0x1fcb, "H"}, //eta
			{0x1f90, "HI"}, //eta iota
			{0x1f91, "HI"}, //eta iota
			{0x1f92, "HI"}, //eta iota
			{0x1f93, "HI"}, //eta iota
			{0x1f94, "HI"}, //eta iota
			{0x1f95, "HI"}, //eta iota
			{0x1f96, "HI"}, //eta iota
			{0x1f97, "HI"}, //eta iota
			{0x1f98, "HI"}, //eta iota
			{0x1f99, "HI"}, //eta iota
			{0x1f9a, "HI"}, //eta iota
			{0x1f9b, "HI"}, //eta iota
			{0x1f9c, "HI"}, //eta iota
			{0x1f9d, "HI"}, //eta iota
			{0x1f9e, "HI"}, //eta iota
			{0x1f9f, "HI"}, //eta iota
			{0x1fc2, "HI"}, //eta iota
			{0x1fc3, "HI"}, //eta iota
			{0x1fc4, "HI"}, //eta iota
			{0x1fc7, "HI"}, //eta iota
			{0x1fcc, "HI"}, //eta iota
			{0x398, "Q"}, //theta
			{0x3b8, "Q"}, //theta
			{0x399, "I"}, //iota
			{0x3b9, "I"}, //iota
			{0x3ca, "I"}, //iota
			{0x1f30, "I"}, //iota
			{0x1f31, "I"}, //iota
			{0x1f32, "I"}, //iota
			{0x1f33, "I"}, //iota
			{0x1f34, "I"}, //iota
			{0x1f35, "I"}, //iota
			{0x1f36, "I"}, //iota
			{0x1f37, "I"}, //iota
			{0x1f38, "I"}, //iota
			{0x1f39, "I"}, //iota
			{0x1f3a, "I"}, //iota
			{0x1f3b, "I"}, //iota
			{0x1f3c, "I"}, //iota
			{0x1f3d, "I"}, //iota
			{0x1f3e, "I"}, //iota
			{0x1f3f, "I"}, //iota
			{0x1f76, "I"}, //iota
			{0x1f77, "I"}, //iota
			{0x1fd0, "I"}, //iota
			{0x1fd1, "I"}, //iota
			{0x1fd2, "I"}, //iota
			{0x1fd3, "I"}, //iota
			{0x1fd6, "I"}, //iota
			{0x1fd7, "I"}, //iota
			{0x1fd8, "I"}, //iota
			{0x1fd9, "I"}, //iota
			{0x1fda, "I"}, //iota
			{0x1fdb, "I"}, //iota
			{0x39a, "K"}, //kappa
			{0x3ba, "K"}, //kappa
			{0x39b, "L"}, //lambda
			{0x3bb, "L"}, //lambda
			{0x39c, "M"}, //mu
			{0x3bc, "M"}, //mu
			{0x39d, "N"}, //nu
			{0x3bd, "N"}, //nu
			{0x39e, "C"}, //xi
			{0x3be, "C"}, //xi
			{0x39f, "O"}, //omicron
			{0x3bf, "O"}, //omicron
			{0x1f40, "O"}, //omicron
			{0x1f41, "O"}, //omicron
			{0x1f42, "O"}, //omicron
			{0x1f43, "O"}, //omicron
			{0x1f44, "O"}, //omicron
			{0x1f45, "O"}, //omicron
			{0x1f48, "O"}, //omicron
			{0x1f49, "O"}, //omicron
			{0x1f4a, "O"}, //omicron
			{0x1f4b, "O"}, //omicron
			{0x1f4c, "O"}, //omicron
			{0x1f4d, "O"}, //omicron
			{0x1f78, "O"}, //omicron
			{0x1f79, "O"}, //omicron
			{0x1ff8, "O"}, //omicron
			{0x1ff9, "O"}, //omicron
			{0x3a0, "P"}, //pi
			{0x3c0, "P"}, //pi
			{0x3a1, "R"}, //rho
			{0x3c1, "R"}, //rho
			{0x1fe4, "R"}, //rho
			{0x1fe5, "R"}, //rho
			{0x1fec, "R"}, //rho
			{0x3c2, "J"}, //varsigma
			{0x3a3, "S"}, //sigma, capital
			{0x3c3, "S"}, //sigma
			{0x3c4, "T"}, //tau
			{0x3a4, "T"}, //tau
			{0x3a5, "U"}, //upsilon capital
			{0x3c5, "U"}, //upsilon
			{0x3cb, "U"}, //upsilon
			{0x1f50, "U"}, //upsilon
			{0x1f51, "U"}, //upsilon
			{0x1f52, "U"}, //upsilon
			{0x1f53, "U"}, //upsilon
			{0x1f54, "U"}, //upsilon
			{0x1f55, "U"}, //upsilon
			{0x1f56, "U"}, //upsilon
			{0x1f57, "U"}, //upsilon
			{0x1f59, "U"}, //upsilon
			{0x1f5b, "U"}, //upsilon
			{0x1f5d, "U"}, //upsilon
			{0x1f5f, "U"}, //upsilon
			{0x1f7a, "U"}, //upsilon
			{0x1f7b, "U"}, //upsilon
			{0x1fe0, "U"}, //upsilon
			{0x1fe2, "U"}, //upsilon
			{0x1fe3, "U"}, //upsilon
			{0x1fe6, "U"}, //upsilon
			{0x1fe7, "U"}, //upsilon
			{0x1fe8, "U"}, //upsilon
			{0x1fe9, "U"}, //upsilon
			{0x1fea, "U"}, //upsilon
			{0x1feb, "U"}, //upsilon
			{0x3a6, "F"}, //phi
			{0x3c6, "F"}, //phi
			{0x3a7, "X"}, //chi
			{0x3c7, "X"}, //chi
			{0x3a8, "Y"}, //psi
			{0x3c8, "Y"}, //psi
			{0x3a9, "W"}, //omega
			{0x3c9, "W"}, //omega
			{0x1f60, "W"}, //omega
			{0x1f61, "W"}, //omega
			{0x1f62, "W"}, //omega
			{0x1f63, "W"}, //omega
			{0x1f64, "W"}, //omega
			{0x1f65, "W"}, //omega
			{0x1f66, "W"}, //omega
			{0x1f67, "W"}, //omega
			{0x1f68, "W"}, //omega
			{0x1f69, "W"}, //omega
			{0x1f6a, "W"}, //omega
			{0x1f6b, "W"}, //omega
			{0x1f6c, "W"}, //omega
			{0x1f6d, "W"}, //omega
			{0x1f6e, "W"}, //omega
			{0x1f6f, "W"}, //omega
			{0x1f7c, "W"}, //omega
			{0x1f7d, "W"}, //omega
			{0x1ff6, "W"}, //omega
			{0x1ffa, "W"}, //omega
			{0x1ffb, "W"}, //omega
			{0x1fa0, "WI"}, //omega iota
			{0x1fa1, "WI"}, //omega iota
			{0x1fa2, "WI"}, //omega iota
			{0x1fa3, "WI"}, //omega iota
			{0x1fa4, "WI"}, //omega iota
			{0x1fa5, "WI"}, //omega iota
			{0x1fa6, "WI"}, //omega iota
			{0x1fa7, "WI"}, //omega iota
			{0x1fa8, "WI"}, //omega iota
			{0x1fa9, "WI"}, //omega iota
			{0x1faa, "WI"}, //omega iota
			{0x1fab, "WI"}, //omega iota
			{0x1fac, "WI"}, //omega iota
			{0x1fad, "WI"}, //omega iota
			{0x1fae, "WI"}, //omega iota
			{0x1faf, "WI"}, //omega iota
			{0x1ff2, "WI"}, //omega iota
			{0x1ff3, "WI"}, //omega iota
			{0x1ff4, "WI"}, //omega iota
			{0x1ff7, "WI"}, //omega iota
			{0x1ffc, "WI"}, //omega iota
		};

		/// <summary>
		/// Converts Greek text to a Beta Code style transliteration. Characters that can't be
		/// converted are left as they are.
		/// </summary>
		/// <param name="tCodeForm"></param>
		/// <returns></returns>
		public static string ConvertGreek2Beta(string tCodeForm)
		{
			string retVal = "";
			string wsStr;
			for (ushort i = 1; i <= tCodeForm.Length; i++)
			{
				wsStr = tCodeForm.Substring(i - 1, 1);
				string wsNew;
				if (greek2BetaSingleCharLookup.TryGetValue(char.ConvertToUtf32(wsStr, 0), out wsNew))
					wsStr = wsNew;
				retVal += wsStr;
			}
			return retVal;
		}

		/// <summary>
		/// Two-digit number of each Greek letter (as transliterated by
		/// greek2BetaSingleCharLookup); a following iota subscript adds "09".
		/// </summary>
		private static readonly Dictionary<string, string> greekBeta2NumberLookup = new Dictionary<string, string>
		{
			{"A", "01"},
			{"AI", "0109"},
			{"B", "02"},
			{"G", "03"},
			{"D", "04"},
			{"E", "05"},
			{"Z", "06"},
			{"H", "07"},
			{"HI", "0709"},
			{"Q", "08"},
			{"I", "09"},
			{"K", "10"},
			{"L", "11"},
			{"M", "12"},
			{"N", "13"},
			{"C", "14"},
			{"O", "15"},
			{"P", "16"},
			{"R", "17"},
			{"J", "18"},
			{"S", "18"},
			{"T", "19"},
			{"U", "20"},
			{"F", "21"},
			{"X", "22"},
			{"Y", "23"},
			{"W", "24"},
			{"WI", "2409"},
		};

		/// <summary>
		/// Converts Greek text to a string of two-digit letter numbers. A '[' and the two
		/// characters after it are copied as they are, '_' becomes "00" and other characters
		/// are left as they are. If tLength is positive, the result is padded with zeros or
		/// cut to that length.
		/// </summary>
		public static string ConvertGreek2Number(string tCodeForm, int tLength)
		{
			string retVal = "";
			for (int i = 1; i <= tCodeForm.Length; i++)
			{
				string wsStr = tCodeForm.Substring(i - 1, 1);
				string beta;
				if (wsStr == "[")
				{
					if (i + 2 <= tCodeForm.Length)
					{
						wsStr = tCodeForm.Substring(i - 1, 3);
						i += 2;
					}
				}
				else if (greek2BetaSingleCharLookup.TryGetValue(wsStr[0], out beta))
					wsStr = greekBeta2NumberLookup[beta];
				else if (wsStr == "_")
					wsStr = "00";
				retVal += wsStr;
			}

			if (tLength > 0)
			{
				while (retVal.Length < tLength)
					retVal += "0";
				retVal = retVal.Substring(0, tLength);
			}
			return retVal;
		}


		/// <summary>
		/// Determines if the text contains at least one Hebrew letter
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static bool ContainsHebrewText(string text)
		{
			return text.Any(c => c >= '\x0590' && c <= '\x05FF');
		}

		/// <summary>
		/// Normalize Hebrew word (technically used for most VOWEL_LETTER sets)
		/// </summary>
		/// <param name="word"></param>
		/// <returns></returns>
		public static string NormalizeHebrew(string word)
		{	// Unicode normalizer will not normalize so we need to do it manually here
			return word.Replace("\x5D5\x5B9", "\x5D5\x5BA").Replace("\x5B9\x5D5", "\x5D5\x5B9");
		}

		/// <summary>
		/// Normalizes the specified lemma (Unicode normalization is now default)
		/// </summary>
		/// <param name="lemma"></param>
		/// <param name="language"></param>
		/// <param name="lemmaIsFromER"></param>
		/// <returns></returns>
		public static string NormalizeLemma(string lemma, string language = null, bool lemmaIsFromER = false)
		{
			var normalizedLemma = lemma;
			if (lemmaIsFromER) // ER twists the vowel points, so we need to change it back first
			{
				if ((!string.IsNullOrEmpty(language) && (language.ToLower() == "hebrew" || language.ToLower() == "aramaic")) || ContainsHebrewText(lemma))
				{
					normalizedLemma = NormalizeHebrew(normalizedLemma);
				}
			}
			return normalizedLemma.Normalize(NormalizationForm.FormD);
		}

		public static int Count(string haystack, string needle)
		{
			if (needle.Length > haystack.Length)
				return 0;

			int count = 0;
			for (int i = 0; i <= haystack.Length - needle.Length; i++)
			{
				if (haystack.Substring(i).StartsWith(needle))
					count++;
			}
			return count;
		}

		public static string RemoveBidiFormattingChars(string p)
		{
			return p.ReplaceAll(bidiFormattingChars.Select(x => x.ToString()), String.Empty);
		}

		public static string RemoveDirectionMarkers(string text)
		{
			return directionMarkers.Replace(text, String.Empty);
		}

		public static bool ParseUrl(string targetUrl, string idString, out string arguments)
		{
			arguments = String.Empty;

			//If the uri doesn't contain this string clear the uri
			if (targetUrl.IndexOf(idString) == -1)
			{
				return false;
			}

			//Remove everything up to & including the id string
			var uri = targetUrl.Substring(Math.Min(targetUrl.Length, targetUrl.IndexOf(idString) + idString.Length + 1));

			//IF there is a string following the id string set it the return argument
			if (!String.IsNullOrEmpty(uri))
			{
				arguments = uri;
			}
			return true;
		}

		/// <summary>
		/// removes unmatched UTF16 surrogate pairs from input string
		/// </summary>
		public static string RemoveUnmatchedUTF16SurrogatePairs(string original)
		{
			var byteRep = UE.GetBytes(original);
			return UE.GetString(byteRep);
		}

		/// <summary>
		/// Trim whitespace from both edges of the string, but don't throw an exception if
		/// str is null or empty.
		/// </summary>
		public static string SafeTrim(this string str)
		{
			if (string.IsNullOrEmpty(str))
				return string.Empty;
			return str.Trim();
		}

		public static string SafeSubstring(this string str, int startPos, int length)
		{
			if (startPos < 0 || startPos >= str.Length)
				return string.Empty;
			length = Math.Min(length, str.Length - startPos);
			return str.Substring(startPos, length);
		}

		public static string TrimStringStart(this string str, params string[] trimsArray)
		{
			var trims = trimsArray.Where(x => !string.IsNullOrEmpty(x)).ToArray();
			if (!trims.Any())
				return str;
			if (!trims.Any(x => str.StartsWith(x, StringComparison.Ordinal)))
				return str;
			do
			{
				foreach (var trim in trims)
				{
					if (str.StartsWith(trim, StringComparison.Ordinal))
					{
						str = str.Substring(trim.Length);
						break;
					}
				}
			} while (trims.Any(x => str.StartsWith(x, StringComparison.Ordinal)));
			return str;
		}

		public static string TrimStringEnd(this string str, params string[] trimsArray)
		{
			var trims = trimsArray.Where(x => !string.IsNullOrEmpty(x)).ToArray();
			if (!trims.Any())
				return str;
			if (!trims.Any(x => str.EndsWith(x, StringComparison.Ordinal)))
				return str;
			do
			{
				foreach (var trim in trims)
				{
					if (str.EndsWith(trim, StringComparison.Ordinal))
					{
						str = str.Substring(0, str.Length - trim.Length);
						break;
					}
				}
			} while (trims.Any(x => str.EndsWith(x, StringComparison.Ordinal)));
			return str;
		}

		/// <summary>
		/// Checks if two strings are identical, apart from any whitespace
		/// </summary>
		public static bool CompareWithoutWhitespace(string a, string b)
		{
			StringBuilder bldrA = new StringBuilder();
			StringBuilder bldrB = new StringBuilder();

			foreach (var c in a)
				if (!Char.IsWhiteSpace(c))
					bldrA.Append(c);

			foreach (var c in b)
				if (!Char.IsWhiteSpace(c))
					bldrB.Append(c);

			return bldrA.Equals(bldrB);
		}

		/// <summary>
		/// Checks if two strings are identical, apart from any extra whitespace
		/// </summary>
		public static bool CompareWithoutExtraWhitespace(string a, string b)
		{
			if (a == null && b == null)
				return true;
			if (a == null || b == null)
				return false;

			int i = 0;
			int j = 0;
			while (i < a.Length && j < b.Length)
			{
				if (SkipExtraWhiteSpace(a, ref i))
					continue;

				if (SkipExtraWhiteSpace(b, ref j))
					continue;

				if (char.IsWhiteSpace(a[i]) && char.IsWhiteSpace(b[j]))
				{
					i++;
					j++;
				}
				else if (a[i++] != b[j++])
				{
					return false;
				}
			}

			return i == a.Length && j == b.Length;
		}

		public static bool SameIgnoringDirectionMarkersAndExtraWhiteSpace(string curUsfm,
			string origUsfm)
		{
			if (curUsfm == null && origUsfm == null)
				return true;
			if (curUsfm == null || origUsfm == null)
				return false;

			int i = 0;
			int j = 0;
			while (i < curUsfm.Length && j < origUsfm.Length)
			{
				if (SkipExtraWhiteSpace(curUsfm, ref i))
					continue;

				if (SkipExtraWhiteSpace(origUsfm, ref j))
					continue;

				if (SkipDirectionMarkers(curUsfm, ref i))
					continue;

				if (SkipDirectionMarkers(origUsfm, ref j))
					continue;

				if ((curUsfm[i] == ' ' || curUsfm[i] == nonBreakingSpace) &&
					(origUsfm[j] == ' ' || origUsfm[j] == nonBreakingSpace))
				{
					i++;
					j++;
				}
				else if (curUsfm[i++] != origUsfm[j++])
				{
					return false;
				}
			}
			SkipDirectionMarkers(curUsfm, ref i);
			SkipDirectionMarkers(origUsfm, ref j);
			return i == curUsfm.Length && j == origUsfm.Length;
		}

		/// <summary>
		/// Checks if two strings are identical, disregarding any differences in types of
		/// whitespace (e.g. nonBreakingSpace vs. regular spaces)
		/// </summary>
		public static bool SameIgnoringTypesOfWhitespace(string a, string b)
		{
			if (a.Length != b.Length)
				return false;
			for (int i = 0; i < a.Length; i++)
			{
				if (a[i] != b[i])
				{
					if (!char.IsWhiteSpace(a[i]) || !char.IsWhiteSpace(b[i]))
						return false;
				}
			}
			return true;
		}

		public static bool SameIgnoringDirectionMarkers(string curUsfm, string origUsfm)
		{
			if (curUsfm == null && origUsfm == null)
				return true;
			if (curUsfm == null || origUsfm == null)
				return false;

			int i = 0;
			int j = 0;
			while (i < curUsfm.Length && j < origUsfm.Length)
			{
				if (SkipDirectionMarkers(curUsfm, ref i))
					continue;

				if (SkipDirectionMarkers(origUsfm, ref j))
					continue;

				if (curUsfm[i++] != origUsfm[j++])
					return false;
			}
			SkipDirectionMarkers(curUsfm, ref i);
			SkipDirectionMarkers(origUsfm, ref j);
			return i == curUsfm.Length && j == origUsfm.Length;
		}

		public static string Normalize(string text, ProjectNormalization normalForm, bool forceUndefinedAsNFC)
		{
			if (string.IsNullOrEmpty(text))
				return text;

			switch (normalForm)
			{
				case ProjectNormalization.NFC:
					return text.Normalize(NormalizationForm.FormC);
				case ProjectNormalization.NFD:
					return text.Normalize(NormalizationForm.FormD);
				default:
					return forceUndefinedAsNFC ? text.Normalize(NormalizationForm.FormC) : text;
			}
		}

		/// <summary>
		/// used in tests
		/// </summary>
		public static bool HasConsistentNormalization(string text)
		{
			return text.IsNormalized(NormalizationForm.FormC) || text.IsNormalized(NormalizationForm.FormD);
		}

		public static string Truncate(string text, int maxLen)
		{
			if (text == null)
				return null;
			if (text.Length > maxLen)
				return text.Substring(0, maxLen);
			return text;
		}

		public static string QuoteSpaces(string text)
		{
			return (text == " ") ? text : text?.Replace(" ", "\\0020");
		}

		public static string UnquoteSpaces(string text)
		{
			return text?.Replace("\\0020", " ");
		}

		/// <summary>
		/// Return the input list elided, i.e., will be no longer than the maxLength.
		/// </summary>
		public static string ElipseCommaSeparatedValues(string commaList, int maxLength)
		{
			if (commaList == null || commaList.Length <= maxLength)
				return commaList ?? "";

			var items = commaList.Split(',');

			if (items[0].Length >= maxLength)
				return items[0].Substring(0, maxLength - 3) + "...";

			int iitem = 0;
			var bldr = new StringBuilder();
			while (iitem < items.Length && bldr.Length + items[iitem].Length + 1 < maxLength - 3)
			{
				if (iitem > 0)
					bldr.Append(",");
				bldr.Append(items[iitem++]);
			}
			bldr.Append("...");

			return bldr.ToString();
		}

		private static bool SkipDirectionMarkers(string usfm, ref int index)
		{
			var skipped = false;
			while (index < usfm.Length && (usfm[index] == rtlMarker || usfm[index] == ltrMarker))
			{
				index++;
				skipped = true;
			}
			return skipped;
		}

		private static bool SkipExtraWhiteSpace(string usfm, ref int index)
		{
			var skipped = false;
			while (index < usfm.Length - 1 && Char.IsWhiteSpace(usfm[index]) &&
				Char.IsWhiteSpace(usfm[index + 1]))
			{
				index++;
				skipped = true;
			}
			return skipped;
		}

		/// <summary>
		/// Remove control and other undefined characters from this string
		/// (these character codes can be inadvertently created when using
		/// string functions on binary sequences (e.g. RemainingLinesInFile).
		/// Keep only printable chars and whitespace
		/// </summary>
		public static string RemoveInvalidCharacters(this string str)
		{
			var result = new StringBuilder();
			foreach (var c in str.Where(c => c > 31 || c == '\t' || c == '\r' || c == '\n'))
			{
				result.Append(c);
			}
			return result.ToString();
		}

		public static String RemoveTrailingVersionString(String str)
		{
			int i = str.IndexOf('-');
			if (i < 0)
			{
				return str;
			}

			return str.Substring(0, i);
		}

		public static readonly string Crlf = "\r\n";
		public static readonly string Lf = "\n";
		public static readonly string Cr = "\r";

		/// <summary>
		/// Convert to DOS style line endings, but avoid doubling up any already
		/// present
		/// </summary>
		public static string Unix2Dos(string str)
		{
			return str.Replace(Crlf, Lf).Replace(Lf, Crlf);
		}

		/// <summary>
		/// Convert a bunch of text into a bunch of lines by replacing a space with a newline
		/// when the accumulated length of a line would exceed a limit (typically 80
		/// characters)
		/// </summary>
		/// <param name="text"></param>
		/// <param name="maxLineLength"></param>
		/// <returns></returns>
		public static string BreakIntoLines(string text, int maxLineLength = 80)
		{
			if (text.Length <= maxLineLength)
				return text;

			int nCurLineLength = 0;
			int wordStart = 0;
			var sb = new StringBuilder(text.Length + (text.Length / maxLineLength));
			// Adds the word that ends at wordEnd, on a new line when it does not fit on this one
			void AppendWord(int wordEnd)
			{
				if (nCurLineLength + wordEnd - wordStart < maxLineLength)
				{
					if (nCurLineLength != 0)
					{
						sb.Append(' ');
						nCurLineLength++;
					}
					sb.Append(text.Substring(wordStart, wordEnd - wordStart));
					nCurLineLength += wordEnd - wordStart;
				}
				else
				{
					if (nCurLineLength != 0)
						sb.Append('\n');
					sb.Append(text.Substring(wordStart, wordEnd - wordStart));
					nCurLineLength = wordEnd - wordStart;
				}
			}
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == ' ' && wordStart >= 0)
				{
					AppendWord(i);
					wordStart = i + 1;
				}
				else if ((text[i] == '\n' || text[i] == '\r') && wordStart >= 0)
				{
					AppendWord(i);
					sb.Append('\n');
					wordStart = -1;
					nCurLineLength = 0;
					continue;
				}
				if (!Char.IsWhiteSpace(text[i]) && wordStart < 0)
					wordStart = i;
			}
			if (wordStart >= 0)
				AppendWord(text.Length);
			return sb.ToString();
		}

		public static string Right(this string str, int length)
		{
			if (str.Length <= length)
				return str;
			return str.Substring(str.Length - length);
		}

		public static bool IsNumeric(this string str)
		{
			float output;
			return float.TryParse(str, out output);
		}

		/// <summary>
		/// Returns the value between single or double quotes.
		/// </summary>
		/// <remarks>
		/// This is very fast if the string has no single or double quotes.
		/// </remarks>
		/// <param name="str">String with the quotes</param>
		/// <returns>Content between one pair or quotes.</returns>
		public static string ValueBetweenQuotes(this string str)
		{
			var split = str.Split('"');
			if (split.Length > 1)
				return split[1];
			split = str.Split('\'');
			if (split.Length > 1)
				return split[1];
			return "";
		}

		/// <summary>
		/// Determines if the string begins with '[' and ends with ']'
		/// </summary>
		/// <param name="str">The string to investigate.</param>
		/// <returns>True if the string begins with '[' and ends with ']', false otherwise.</returns>
		public static bool IsEnclosedInBrackets(this string str)
		{
			return str.StartsWith("[", StringComparison.Ordinal) && str.EndsWith("]", StringComparison.Ordinal);
		}

		/// <summary>
		/// Returns a string consisting of only the numeric characters (0-9)
		/// from the string passed.
		/// </summary>
		/// <param name="str">The string to investigate.</param>
		/// <returns>All numeric characters (0-9) from the string passed</returns>
		public static string NumericString(this string str)
		{
			if (String.IsNullOrWhiteSpace(str))
				return str;
			return Regex.Replace(str, "[^\\d]", "");
		}

		/// <summary>
		/// Trims the passed string (value) from the end of the string (str) if the
		/// string ends with the passed value.
		/// </summary>
		/// <param name="str">The string to investigate.</param>
		/// <param name="value">The value to trim</param>
		/// <returns>Returns the string after removing the passed value from the end of the string (if it existed)</returns>
		public static string TrimEnd(this string str, string value)
		{
			if (!str.EndsWith(value))
				return str;
			return str.Remove(str.LastIndexOf(value));
		}

		public static bool BuilderMatchesTextAtOffset(StringBuilder bldr, int offset, string text)
		{
			if (bldr.Length < offset + text.Length)
				return false;
			for (int i = 0; i < text.Length; i++)
			{
				if (bldr[offset + i] != text[i])
					return false;
			}
			return true;
		}
	}
}
