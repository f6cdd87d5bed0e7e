/*
 * Tests StringUtils' matching of a selection by the text before and after it. It also tests the
 * revising variant, which relocates a selection in changed text and returns the contexts as they
 * now stand.
 */
using PtxUtils;
using Xunit;

namespace Tests
{
	public class ContextMatcherTests
	{
		const string Text = "In the beginning God created the heaven and the earth. And God said";

		/// <summary>
		/// Wraps MatchAndReviseContexts so the ref outputs start as the given contexts and
		/// position. A failed match therefore leaves them unchanged, as one case below checks.
		/// </summary>
		static bool Revise(string text, string before, string sel, string after, int pos, bool[] okay, bool words,
			bool spaces, bool atEnd, out string revBefore, out string revSel, out string revAfter, out int start, out int end)
		{
			revBefore = before;
			revSel = sel;
			revAfter = after;
			start = pos;
			return StringUtils.MatchAndReviseContexts(text, before, sel, after, pos, okay, words, spaces, atEnd,
				ref revBefore, ref revSel, ref revAfter, ref start, out end);
		}

		[Fact]
		public void MatchContexts_FindsSelectionByItsContexts()
		{
			int start = 0, end;
			Assert.True(StringUtils.MatchContexts(Text, "And ", "God", " said", null, ref start, out end));
			// "God" after "And " and before " said" is the second God in Text, spanning 59 to 62.
			// The first God does not fit the contexts.
			Assert.Equal((59, 62), (start, end));
			start = 0;
			Assert.True(StringUtils.MatchContexts(Text, "", "God", " said", null, ref start, out end));
			Assert.Equal(59, start);

			Assert.False(StringUtils.MatchContexts(Text, "And ", "Lord", " said", null, ref start, out end));
		}

		[Fact]
		public void MatchAndReviseContexts_FollowsChangedText()
		{
			string text = "In the beginning God made the heaven and the earth. And then God said";
			Assert.True(Revise(text, "And ", "God", " said", 59, null, false, false, false,
				out string before, out string sel, out string after, out int start, out int end));
			// In the changed text the selection has moved to 61–64. The before-context is revised
			// to the four characters now preceding it, "hen ".
			Assert.Equal(("hen ", "God", " said", 61, 64), (before, sel, after, start, end));

			// a run of spaces in the text matches one space of the contexts and the selection
			Assert.True(Revise("And  God xnd God", "And ", "God", "", 13, null, false, true, false,
				out before, out sel, out _, out start, out end));
			// With the spaces flag set, "And  God" at 5 is accepted despite its double space.
			// Without the flag the result stays at the given position 13.
			Assert.Equal(5, start);
			Assert.True(Revise("And  God xnd God", "And ", "God", "", 13, null, false, false, false,
				out before, out sel, out _, out start, out end));
			Assert.Equal(13, start);
			Assert.True(Revise("x And  God", "", "d G", "", 0, null, false, true, false,
				out before, out sel, out _, out start, out end));
			// The revised selection takes in both of the text's spaces, so it spans 4 to 8.
			Assert.Equal(("d  G", 4, 8), (sel, start, end));

			Assert.False(Revise(text, "And ", "Lord", " said", 59, null, false, false, false,
				out before, out sel, out _, out start, out end));
			// On failure the outputs keep their inputs and end is -1.
			Assert.Equal(("And ", "Lord", 59, -1), (before, sel, start, end));

			// an insertion point may stand at the end of the text only when allowed
			Assert.True(Revise("abc", "c", "", "", 3, null, false, false, false, out before, out sel, out _, out start, out end));
			// An insertion point at the text's end, 3, moves back to 2 unless atEnd allows the
			// end.
			Assert.Equal(2, start);
			Assert.True(Revise("abc", "c", "", "", 3, null, false, false, true, out before, out sel, out _, out start, out end));
			Assert.Equal(3, start);
		}

		[Fact]
		public void MatchAndReviseContexts_KeepsToEditableTextWordsAndNearestPlace()
		{
			// "ab|cd" with "cd" not editable: the end of the editable run takes an insertion point only when allowed
			var okay = new[] { true, true, false, false };
			Assert.False(Revise("abcd", "", "bc", "", 0, okay, false, false, false, out _, out _, out _, out _, out _));
			// A selection reaching into the non-editable "cd" fails. An insertion point at 2, the
			// end of the editable run, moves to 1 unless atEnd is set.
			Assert.True(Revise("abcd", "b", "", "", 2, okay, false, false, false, out _, out _, out _, out int start, out _));
			Assert.Equal(1, start);
			Assert.True(Revise("abcd", "b", "", "", 2, okay, false, false, true, out _, out _, out _, out start, out _));
			Assert.Equal(2, start);

			Assert.True(Revise("cat concat", "", "cat", "", 9, null, false, false, false, out _, out _, out _, out start, out _));
			// Without word matching, the match nearest position 9 wins, which is the one inside
			// "concat" at 7. With word matching only the whole word at 0 counts, and "concat"
			// alone has no match.
			Assert.Equal(7, start);
			Assert.True(Revise("cat concat", "", "cat", "", 9, null, true, false, false, out _, out _, out _, out start, out _));
			Assert.Equal(0, start);
			Assert.False(Revise("concat", "", "cat", "", 0, null, true, false, false, out _, out _, out _, out _, out _));
		}

		[Fact]
		public void GetNameForNonprintingChar_GivesEnglishNames()
		{
			Assert.Equal("Em Space", StringUtils.GetNameForNonprintingChar(0x2003));
			// A printable letter gets an empty name.
			Assert.Equal("", StringUtils.GetNameForNonprintingChar(0x41));
		}
	}
}
