/*
 * Checks the PtxUtils string helpers by calling each one with fixed inputs and comparing the
 * result, through xunit Theory rows or plain Facts. Each test stands alone; the only outside state
 * is a temporary folder that the StringList test creates and deletes itself. CompareKeys and
 * AssertSortKeyOrder work as a pair: they compare the integer arrays from ConvertGrkHeb2Number
 * element by element, so a list of Greek or Hebrew words can be checked as strictly ascending sort
 * keys.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using PtxUtils;
using Xunit;

namespace Tests
{
	public class StringUtilsTests
	{
		/// <summary>
		/// Words are packed onto a line while it fits, and the limit is inclusive: "three four" is
		/// exactly 10 characters and stays on one line. An existing newline forces a break. A word
		/// longer than the width, such as the 20-character "Supercalifragilistic", gets its own
		/// line and is not split.
		/// </summary>
		[Theory]
		[InlineData("short text", 80, "short text")]
		[InlineData("aaaa bbbb cccc dddd", 10, "aaaa bbbb\ncccc dddd")]
		[InlineData("one two three four five six seven", 10, "one two\nthree four\nfive six\nseven")]
		[InlineData("one two three\nfour", 10, "one two\nthree\nfour")]
		[InlineData("Supercalifragilistic is long", 10, "Supercalifragilistic\nis long")]
		[InlineData("aaaa\nbbbb", 5, "aaaa\nbbbb")]
		public void BreakIntoLines_WrapsEveryWord(string text, int maxLineLength, string expected)
		{
			Assert.Equal(expected, StringUtils.BreakIntoLines(text, maxLineLength));
		}

		[Fact]
		public void Substring_And_GetElementText_FindTheFirstElement()
		{
			// Substring returns the text from the start marker through the end marker, with both
			// markers included, and searches from the first start marker.
			Assert.Equal("<b></b>", "<a><b></b></a>".Substring("<b>", "</b>"));
			// Only the first match is returned, even when a later element has content.
			Assert.Equal("<b></b>", "<b></b><b>x</b>".Substring("<b>", "</b>"));
			// A self-closing element is returned whole.
			Assert.Equal("<x />", "<r><x /></r>".GetElementText("x"));
			Assert.Equal("foo>bar</foo>", "<r><foo>bar</foo></r>".GetAttributeValue("foo"));
		}

		/// <summary>
		/// With stopOnNonDigit set, digits are read up to the first non-digit, so "12abc" gives 12.
		/// Text with no leading digit, or empty text, returns false and leaves the out value at 0.
		/// </summary>
		[Theory]
		[InlineData("12abc", true, true, 12)]
		[InlineData("abc", true, false, 0)]
		[InlineData("", false, false, 0)]
		public void TryParseVernacularNumber_IsFalseWithoutDigits(string text, bool stopOnNonDigit, bool parsed, int expected)
		{
			int value;
			Assert.Equal(parsed, StringUtils.TryParseVernacularNumber(text, stopOnNonDigit, out value));
			Assert.Equal(expected, value);
		}

		/// <summary>
		/// A matching id returns true and gives the text after the id and its slash, or an empty
		/// string when nothing follows. A different id returns false with an empty string.
		/// </summary>
		[Theory]
		[InlineData("app://goto/MAT 1:1", true, "MAT 1:1")]
		[InlineData("app://goto", true, "")]
		[InlineData("app://other", false, "")]
		public void ParseUrl_GivesTextAfterId(string url, bool found, string expected)
		{
			string arguments;
			Assert.Equal(found, StringUtils.ParseUrl(url, "goto", out arguments));
			Assert.Equal(expected, arguments);
		}

		[Fact]
		public void ElipseCommaSeparatedValues_And_SplitWithQuotes()
		{
			// Whole values are kept only while the result with "..." fits. "a,bb,ccc..." would be
			// 11 characters, which is over 10, so only "a,bb" is kept.
			Assert.Equal("a,bb...", StringUtils.ElipseCommaSeparatedValues("a,bb,ccc,dddd", 10));
			// When even the first value is too long, it is cut so that the result with "..." is
			// exactly the maximum: 5 characters plus 3 dots makes 8.
			Assert.Equal("abcde...", StringUtils.ElipseCommaSeparatedValues("abcdefghijkl,m", 8));
			Assert.Equal("a,b", StringUtils.ElipseCommaSeparatedValues("a,b", 10));
			Assert.Equal("", StringUtils.ElipseCommaSeparatedValues(null, 10));

			// A quoted phrase stays one token without its quotes, and the double space yields no
			// empty token.
			Assert.Equal(new[] { "jesus christ", "god", "x" }, StringUtils.Split("\"jesus christ\" god  x"));
		}

		[Fact]
		public void StringList_FormatsAndWritesLines()
		{
			var list = new StringList { "one" };
			// AddFormat formats its arguments like string.Format before adding the line.
			list.AddFormat("{0}-{1}", 2, "b");
			// ToString puts "\r\n" after every line, the last one included.
			Assert.Equal("one\r\n2-b\r\n", list.ToString());

			// A random folder name keeps runs apart, and the finally block deletes it even when an
			// assertion fails.
			var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			try
			{
				var file = Path.Combine(folder, "lines.txt");
				list.WriteLines(file);
				Assert.Equal(new[] { "one", "2-b" }, File.ReadAllLines(file));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void StringRange_OverlapsAndSubstring()
		{
			// Start 6 with length 5 covers indices 6 to 10.
			var range = new StringRange(6, 5);
			Assert.Equal("world", range.Substring("hello world"));
			// The range from 10 to 12 shares index 10.
			Assert.True(range.Overlaps(new StringRange(10, 3)));
			// The range from 4 to 6 shares index 6.
			Assert.True(range.Overlaps(new StringRange(4, 3)));
			Assert.True(range.Overlaps(new StringRange(0, 20)));
			// Ranges that only touch, or have no length, do not overlap.
			Assert.False(range.Overlaps(new StringRange(11, 2)));
			// The range from 0 to 5 ends just where the other range begins.
			Assert.False(range.Overlaps(new StringRange(0, 6)));
			// A range of length 0 does not overlap, even when it lies inside the other range.
			Assert.False(range.Overlaps(new StringRange(7, 0)));
		}

		[Fact]
		public void SearchingAndTrimming()
		{
			Assert.Equal(2, "banana".FastIndexOf("nan"));
			Assert.Equal(-1, "banana".FastIndexOf("nab"));
			// A pattern longer than the text gives -1 rather than an exception.
			Assert.Equal(-1, "ab".FastIndexOf("abc"));
			Assert.Equal(3, StringUtils.LastIndexOf("banana", "an"));
			Assert.Equal(-1, StringUtils.LastIndexOf("banana", "x"));

			var bldr = new StringBuilder("aab aab");
			// The second argument is the start index. From index 2, the next "ab" is at 5.
			Assert.Equal(1, bldr.IndexOf("ab", 0));
			Assert.Equal(5, bldr.IndexOf("ab", 2));
			Assert.Equal(-1, bldr.IndexOf("abc", 0));
			// An empty pattern is found at the start index itself.
			Assert.Equal(3, bldr.IndexOf("", 3));
			// A start index equal to the length (7) throws.
			Assert.Throws<ArgumentOutOfRangeException>(() => bldr.IndexOf("a", 7));

			int length;
			// An RLM (U+200F) sits between a and b, and an LRM (U+200E) follows b.
			var marked = new StringBuilder("x a\u200Fb\u200E c");
			// The match starts at a (index 2), and its reported length of 3 includes the RLM
			// inside it.
			Assert.Equal(2, marked.IndexOfIgnoringDirectionMarks("ab", 0, out length));
			Assert.Equal(3, length);
			// Direction marks in the pattern are ignored as well.
			Assert.Equal(2, marked.IndexOfIgnoringDirectionMarks("a\u200Eb", 0, out length));
			Assert.Equal(3, length);
			// Only direction marks are skipped. The space between b and c still blocks the match.
			Assert.Equal(-1, marked.IndexOfIgnoringDirectionMarks("bc", 0, out length));

			// Inverted and ordinary punctuation and white space are stripped from both ends.
			Assert.Equal("Hola", "  ¿Hola!? ".TrimWhiteSpaceAndPunctuation());
			Assert.Equal("", "?! .".TrimWhiteSpaceAndPunctuation());
			// With a predicate, only the characters it accepts are trimmed, and inner hyphens
			// stay.
			Assert.Equal("a-b", "--a-b--".TrimWhiteSpaceAndPunctuation(c => c == '-'));

			// Any of the given prefixes is removed again and again, in any mix, until none
			// matches: "<", "<" and ">" all go.
			Assert.Equal("x>", "<<>x>".TrimStringStart("<", ">"));
			Assert.Equal("", "abab".TrimStringStart("ab"));
			Assert.Equal("<x", "<x><".TrimStringEnd(">", "<"));
			// Empty and null entries are accepted. "b" is not at the end, so nothing is removed.
			Assert.Equal("abc", "abc".TrimStringEnd("", null, "b"));

			// The match ignores case, and both the search text and the "$0" replacement are taken
			// literally, not as regex syntax.
			Assert.Equal("costs $0 now", "costs (X) now".ReplaceInsensitive("(x)", "$0"));
		}

		[Fact]
		public void Escaping()
		{
			// A space becomes '_'. Other unsafe characters, including '_' and '#', become '#' plus
			// two hex digits of their code, such as #28 for '('. This keeps the mapping
			// reversible.
			Assert.Equal("a_b#28c#29#5F#23#21", "a b(c)_#!".ToSafeText());
			Assert.Equal("a b(c)_#!", "a_b#28c#29#5F#23#21".ToUnsafeText());
			Assert.Equal("x_y%7E%2A", StringUtils.EscapeString("x y~*", '%'));
			Assert.Equal("x y~*", StringUtils.UnescapeString("x_y%7E%2A", '%'));
			// The extra character arguments are escaped too, even though '.' is left alone by
			// default.
			Assert.Equal("a%2Eb", StringUtils.EscapeString("a.b", '%', '.'));
			Assert.Null(StringUtils.EscapeString(null, '#'));

			// By default the apostrophe is left as it is.
			Assert.Equal("&lt;a href=&quot;x&quot;&gt;Tom &amp; Jerry's",
				StringUtils.EscapeHtml("<a href=\"x\">Tom & Jerry's"));
			Assert.Equal("Jerry&#39;s", StringUtils.EscapeHtml("Jerry's", true));
			const string escaped = "&lt;b&gt; &quot;x&quot; &amp; &#39;&apos; &nbsp;";
			// By default only &lt;, &gt;, &quot; and &amp; are decoded. The two flags also turn
			// &#39; and &apos; into an apostrophe and &nbsp; into U+00A0.
			Assert.Equal("<b> \"x\" & &#39;&apos; &nbsp;", StringUtils.UnescapeHtml(escaped));
			Assert.Equal("<b> \"x\" & '' \u00A0", StringUtils.UnescapeHtml(escaped, true, true));
			// The '&' of the input is escaped, so the round trip gives back the literal text
			// "&lt;" and does not decode it a second time.
			Assert.Equal("&lt;", StringUtils.UnescapeHtml(StringUtils.EscapeHtml("&lt;")));

			// Longer than one piece (about 32,767 characters), with two- and three-byte UTF-8 characters.
			var text = string.Concat(Enumerable.Repeat("aé中 ", 10000));
			// The text is 40,000 characters. Each character is percent-escaped as its UTF-8 bytes:
			// one for a and the space, two for é, three for 中.
			var escapedLong = StringUtils.EscapeLongDataString(text);
			Assert.Equal(string.Concat(Enumerable.Repeat("a%C3%A9%E4%B8%AD%20", 10000)), escapedLong);
			Assert.Equal(text, StringUtils.UnescapeLongDataString(escapedLong));
			// A piece of the first 32,766 characters would end inside the surrogate pair.
			var a = new string('a', 32765);
			// 32,765 a's put the surrogate pair at indices 32,765 and 32,766. The expected output
			// escapes both halves together as one four-byte sequence.
			Assert.Equal(a + "%F0%9F%98%80b", StringUtils.EscapeLongDataString(a + "\U0001F600b"));
		}

		[Fact]
		public void HashesHexAndDes()
		{
			// MD5 of the UTF-16LE bytes of "abc"
			Assert.Equal("CE1473CF80C6B3FDA8E3DFC006ADC315", StringUtils.FindHashHex("abc", 0));
			// The second argument limits the length: 0 gives all 32 hex digits, and 8 gives the
			// first 8.
			Assert.Equal("CE1473CF", StringUtils.FindHashHex("abc", 8));
			const string sha = "ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad";
			// A limit above the 64-digit digest returns the whole digest in lowercase. A limit of
			// 10 keeps the first 10 digits.
			Assert.Equal(sha, StringUtils.GetSha256("abc", 100));
			Assert.Equal("ba7816bf8f", StringUtils.GetSha256("abc", 10));

			var bytes = new byte[] { 0x0A, 0xFF, 0x00 };
			// Each byte becomes two zero-padded digits, in uppercase unless the flag asks for
			// lowercase.
			Assert.Equal("0AFF00", StringUtils.ByteArrToHex(bytes));
			Assert.Equal("0aff00", StringUtils.ByteArrToHex(bytes, true));
			// Mixed-case input parses.
			Assert.Equal(bytes, StringUtils.HexToByteArr("0aFF00"));
			// An odd number of digits throws, and so does a non-hex digit.
			Assert.Throws<ArgumentException>(() => StringUtils.HexToByteArr("ABC"));
			Assert.Throws<ArgumentException>(() => StringUtils.HexToByteArr("0G"));

			const string plain = "secret text é";
			// The tests only show that the plaintext does not appear in the decoded bytes, that
			// the same password round-trips the text, and that another password gives different
			// output.
			var encrypted = StringUtils.EncryptStringToBase64(plain, "pw");
			Assert.DoesNotContain("secret", Encoding.UTF8.GetString(Convert.FromBase64String(encrypted)));
			Assert.Equal(plain, StringUtils.DecryptStringFromBase64(encrypted, "pw"));
			Assert.NotEqual(encrypted, StringUtils.EncryptStringToBase64(plain, "other"));
		}

		/// <summary>
		/// The first differing element decides. When one array is a prefix of the other, the
		/// shorter one sorts first: [1,2] against [1,2,0] gives 2 - 3 = -1.
		/// </summary>
		private static int CompareKeys(int[] x, int[] y)
		{
			for (var i = 0; i < Math.Min(x.Length, y.Length); i++)
			{
				if (x[i] != y[i])
					return x[i].CompareTo(y[i]);
			}
			return x.Length - y.Length;
		}

		/// <summary>
		/// Each neighbouring pair must compare strictly less, and the message names the pair that
		/// failed.
		/// </summary>
		private static void AssertSortKeyOrder(params string[] words)
		{
			for (var i = 1; i < words.Length; i++)
			{
				Assert.True(CompareKeys(StringUtils.ConvertGrkHeb2Number(words[i - 1]),
					StringUtils.ConvertGrkHeb2Number(words[i])) < 0, words[i - 1] + " < " + words[i]);
			}
		}

		[Fact]
		public void GreekHebrewAndSyriac()
		{
			// shalom: shin, shin dot, qamats, lamed, vav, holam, final mem
			const string shalom = "\u05E9\u05C1\u05B8\u05DC\u05D5\u05B9\u05DD";
			Assert.Equal(shalom, StringUtils.ConvertHEBWEB2Unicode("ZsjMFkN"));
			// The '~' becomes a space, and the space itself stays.
			Assert.Equal("\u05D0 \u05D1 ", StringUtils.ConvertHEBWEB2Unicode("A~B "));
			// A character outside the mapping, such as a digit, throws.
			Assert.Throws<ArgumentException>(() => StringUtils.ConvertHEBWEB2Unicode("A1"));

			// Vowel points are dropped, leaving consonants only. The shin dot gives '$', and the
			// sin dot gives '&' (next line).
			Assert.Equal("$FLWOM", StringUtils.ConvertHebrew2Beta(shalom));
			Assert.Equal("&FRFH", StringUtils.ConvertHebrew2Beta("\u05E9\u05C2\u05B8\u05E8\u05B8\u05D4"));
			// A dagesh between the shin and its dot does not stop the dot from choosing the
			// letter.
			Assert.Equal("$&", StringUtils.ConvertHebrew2Beta("\u05E9\u05BC\u05C1\u05E9\u05BC\u05C2"));
			// A shin at the end of the text with no dot gives '#'.
			Assert.Equal("B#", StringUtils.ConvertHebrew2Beta("\u05D1\u05E9"));
			Assert.Equal("B#", StringUtils.ConvertHebrew2Beta("\u05D1\u05E9\u05BC"));
			// A non-Hebrew character becomes a space.
			Assert.Equal("B ", StringUtils.ConvertHebrew2Beta("\u05D1x"));
			// a shin with no shin or sin dot, also after its dagesh
			Assert.Equal("#LWM", StringUtils.ConvertHebrew2Beta("\u05E9\u05DC\u05D5\u05DD"));
			Assert.Equal("#L", StringUtils.ConvertHebrew2Beta("\u05E9\u05BC\u05DC"));

			// Punctuation passes through unchanged.
			Assert.Equal("WLMA!", StringUtils.ConvertSyriac2Beta("\u072B\u0720\u0721\u0710!"));

			// logos (final sigma), and alpha with iota subscript
			const string logos = "\u03BB\u03BF\u03B3\u03BF\u03C2";
			// A final sigma has its own letter, and characters that are not Greek pass through.
			Assert.Equal("LOGOJ 1", StringUtils.ConvertGreek2Beta(logos + " 1"));
			Assert.Equal("AI", StringUtils.ConvertGreek2Beta("\u1FB3"));
			// Each letter becomes two digits. A length of 0 gives no limit, and 4 truncates to the
			// first 4 digits.
			Assert.Equal("1115031518", StringUtils.ConvertGreek2Number(logos, 0));
			Assert.Equal("1115", StringUtils.ConvertGreek2Number(logos, 4));
			// A length longer than the result pads it with "00" pairs up to 6 digits.
			Assert.Equal("010200", StringUtils.ConvertGreek2Number("\u03B1\u03B2", 6));
			// Alpha with iota subscript gives two pairs, as two letters would.
			Assert.Equal("0109", StringUtils.ConvertGreek2Number("\u1FB3", 0));
			// Brackets and digits pass through unchanged, lambda becomes 11, and '_' becomes "00".
			Assert.Equal("[0111]00", StringUtils.ConvertGreek2Number("[01\u03BB]_", 0));

			// Letters first, then the accents of each word after a 0.
			Assert.Equal(new[] { 0x20002, 0 }, StringUtils.ConvertGrkHeb2Number("\u03B2"));
			// Unaccented alpha still gets a second section ending in 0, unlike beta.
			Assert.Equal(new[] { 0x20001, 0, 0x40001, 0x40000, 0 }, StringUtils.ConvertGrkHeb2Number("\u03B1"));
			Assert.Equal(new[] { 0x10003, 0, 0x50002, 0 }, StringUtils.ConvertGrkHeb2Number("\u05D1\u05B8"));
			// A Latin letter yields its lowercase character code, 98 for B.
			Assert.Equal(new[] { 98, 0 }, StringUtils.ConvertGrkHeb2Number("B"));
			// alpha alpha < alpha-with-accent alpha < alpha beta < "beta alpha" < beta alpha
			AssertSortKeyOrder("\u03B1\u03B1", "\u1F02\u03B1", "\u03B1\u03B2", "\u03B2 \u03B1", "\u03B2\u03B1");
			// sin < shin (also with dagesh) < tav
			AssertSortKeyOrder("\u05E9\u05C2\u05D1", "\u05E9\u05C1", "\u05E9\u05BC\u05C1\u05D1", "\u05EA");
		}

		[Fact]
		public void Comparing()
		{
			// Runs of spaces and tabs count as a single space.
			Assert.True(StringUtils.CompareWithoutExtraWhitespace("a  b\t c", "a b c"));
			// Some white space against none is a difference.
			Assert.False(StringUtils.CompareWithoutExtraWhitespace("a b", "ab"));
			Assert.False(StringUtils.CompareWithoutExtraWhitespace("a b", "a c"));
			// Two nulls are equal, but null and "" are not.
			Assert.True(StringUtils.CompareWithoutExtraWhitespace(null, null));
			Assert.False(StringUtils.CompareWithoutExtraWhitespace(null, ""));

			// Direction marks are dropped, and a no-break space counts as an ordinary space.
			Assert.True(StringUtils.SameIgnoringDirectionMarkersAndExtraWhiteSpace("a\u200F b\u00A0c\u200E", "a  b c"));
			// A tab does not count as a space in this comparison.
			Assert.False(StringUtils.SameIgnoringDirectionMarkersAndExtraWhiteSpace("a\tb", "a b"));
			Assert.False(StringUtils.SameIgnoringDirectionMarkersAndExtraWhiteSpace("ab", "a\u200Fc"));
			Assert.False(StringUtils.SameIgnoringDirectionMarkersAndExtraWhiteSpace("a", null));

			// kitten to sitting: k→s, e→i, then insert g, which makes 3.
			Assert.Equal(3, StringUtils.LevenshteinDistance("kitten", "sitting"));
			// flaw to lawn: delete f and insert n, which makes 2.
			Assert.Equal(2, StringUtils.LevenshteinDistance("flaw", "lawn"));
			Assert.Equal(3, StringUtils.LevenshteinDistance("", "abc"));
			Assert.Equal(0, StringUtils.LevenshteinDistance("same", "same"));

			// The longest common subsequence has length 4, for example BCBA.
			Assert.Equal(4, StringUtils.SubsequenceLength("ABCBDAB", "BDCABA"));
			Assert.Equal(0, StringUtils.SubsequenceLength("abc", "xyz"));
		}

		[Fact]
		public void ToHexString_And_IsNonPrintingCharacter()
		{
			// By default each UTF-16 character becomes 4 hex digits, separated by spaces.
			Assert.Equal("0041 0062", StringUtils.ToHexString("Ab"));
			// The characters come first, without the non-printing U+200B. Every code point then
			// follows with a U+ prefix.
			Assert.Equal("Ab U+0041 U+200B U+0062",
				StringUtils.ToHexString("A\u200Bb", StringUtils.HexStringFormat.CharactersAndUPlusCodepoints));
			Assert.Equal("U+200B", StringUtils.ToHexString("\u200B", StringUtils.HexStringFormat.CharactersAndUPlusCodepoints));
			// A surrogate pair is written as one 8-digit code point.
			Assert.Equal("0001F600", StringUtils.ToHexString("\U0001F600"));
			// With the third argument true, '_' stays literal inside longer text, but on its own
			// it is written as 005F.
			Assert.Equal("0061 _", StringUtils.ToHexString("a_", StringUtils.HexStringFormat.CodepointsOnly, true));
			Assert.Equal("005F", StringUtils.ToHexString("_", StringUtils.HexStringFormat.CodepointsOnly, true));

			// Space, soft hyphen, CR, line separator, Braille blank, zero-width space and a
			// variation selector must all count as non-printing.
			foreach (var cc in new[] { ' ', '\xAD', '\r', '\x2028', '\x2800', '\x200B', '\xFE0F' })
				Assert.True(StringUtils.IsNonPrintingCharacter(cc), ((int)cc).ToString("X4"));
			foreach (var cc in new[] { 'A', '\xA9', '-' })
				Assert.False(StringUtils.IsNonPrintingCharacter(cc), ((int)cc).ToString("X4"));
			// not U+2004, a space
			Assert.False(StringUtils.IsNonPrintingCharacter(0x12004));
		}
	}
}
