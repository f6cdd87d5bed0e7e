using System;

namespace PtxUtils
{
	/// <summary>
	/// Finds where a selection, taken with its context before and after, now stands in a text
	/// that may have changed since the selection was taken.
	/// <para>The candidates are the places where the selection occurs in the text (compared ordinally).
	/// With adjustForDuplicateSpaces a run of white space in the text matches one space in the
	/// selection and in the contexts, so a match may be longer than the selection.</para>
	/// <para>okay, when not null, holds one flag per character of the text: false marks a character
	/// outside the editable text, which a non-empty selection may not cover. An empty selection
	/// (an insertion point) may stand before an editable character, and at the end of an editable
	/// run (the end of the text or just before a non-editable character) only when
	/// allowAtEndOfEditableText.</para>
	/// <para>With maintainWordBoundaries a candidate that starts or ends inside a word is dropped.</para>
	/// <para>Each candidate scores the characters of contextBefore that match going back from its
	/// start plus those of contextAfter that match going on from its end. The highest score wins;
	/// a tie goes to the candidate nearest positionBefore.</para>
	/// </summary>
	internal sealed class ContextMatcher
	{
		private string text;
		private readonly string contextBefore;
		private readonly string selection;
		private readonly string contextAfter;
		private bool[] okay;
		private readonly bool maintainWordBoundaries;
		private bool adjustForDuplicateSpaces;
		private bool allowAtEndOfEditableText;
		private readonly int positionBefore;

		public ContextMatcher(string text, string contextBefore, string selection, string contextAfter,
			bool[] okay, bool maintainWordBoundaries, bool adjustForDuplicateSpaces,
			bool allowAtEndOfEditableText, int positionBefore)
		{
			this.text = text;
			this.contextBefore = contextBefore;
			this.selection = selection;
			this.contextAfter = contextAfter;
			this.okay = okay;
			this.maintainWordBoundaries = maintainWordBoundaries;
			this.adjustForDuplicateSpaces = adjustForDuplicateSpaces;
			this.allowAtEndOfEditableText = allowAtEndOfEditableText;
			this.positionBefore = positionBefore;
		}

		/// <summary>
		/// Finds the best match of the selection in the text.
		/// </summary>
		/// <returns>false if the selection has no acceptable place in the text</returns>
		public bool Match(out int positionBefore, out int positionAfter)
		{
			positionBefore = this.positionBefore;
			positionAfter = -1;
			int bestScore = -1;
			for (int start = 0; start <= text.Length; start++)
			{
				int end;
				if (Count(selection, start, true, out end) < selection.Length || !Acceptable(start, end))
					continue;

				int ignored;
				int score = Count(contextBefore, start, false, out ignored) + Count(contextAfter, end, true, out ignored);
				if (score > bestScore || (score == bestScore &&
					Math.Abs(start - this.positionBefore) < Math.Abs(positionBefore - this.positionBefore)))
				{
					bestScore = score;
					positionBefore = start;
					positionAfter = end;
				}
			}
			return bestScore >= 0;
		}

		/// <summary>
		/// Matches as Match does and on success revises the contexts and selection to the text's own
		/// characters around and at the match, and the positions to the match's start and end.
		/// On failure nothing changes and positionAfter is -1.
		/// </summary>
		public bool MatchAndRevise(string text, ref string contextBefore, ref string selection,
			ref string contextAfter, bool[] okay, ref int positionBefore, out int positionAfter,
			bool adjustForDuplicateSpaces, bool allowAtEndOfEditableText)
		{
			this.text = text;
			this.okay = okay;
			this.adjustForDuplicateSpaces = adjustForDuplicateSpaces;
			this.allowAtEndOfEditableText = allowAtEndOfEditableText;

			int start;
			if (!Match(out start, out positionAfter))
				return false;

			int beforeStart = Math.Max(0, start - this.contextBefore.Length);
			contextBefore = text.Substring(beforeStart, start - beforeStart);
			selection = text.Substring(start, positionAfter - start);
			contextAfter = text.Substring(positionAfter, Math.Min(this.contextAfter.Length, text.Length - positionAfter));
			positionBefore = start;
			return true;
		}

		/// <summary>
		/// Counts the characters of pattern that match the text going on (forward) or back from pos,
		/// and gives the position in the text where the matched characters end.
		/// </summary>
		private int Count(string pattern, int pos, bool forward, out int end)
		{
			int step = forward ? 1 : -1;
			int i = forward ? pos : pos - 1;
			int count = 0;
			for (; count < pattern.Length && i >= 0 && i < text.Length; count++)
			{
				char c = pattern[forward ? count : pattern.Length - 1 - count];
				if (adjustForDuplicateSpaces && char.IsWhiteSpace(c) && char.IsWhiteSpace(text[i]))
				{
					while (i >= 0 && i < text.Length && char.IsWhiteSpace(text[i]))
						i += step;
				}
				else if (c == text[i])
					i += step;
				else
					break;
			}
			end = forward ? i : i + 1;
			return count;
		}

		private bool Acceptable(int start, int end)
		{
			if (maintainWordBoundaries && (InsideWord(start) || InsideWord(end)))
				return false;

			if (start == end)
			{
				if (start < text.Length && Editable(start))
					return true;
				return allowAtEndOfEditableText && (start > 0 ? Editable(start - 1) : start == text.Length);
			}

			for (int i = start; i < end; i++)
			{
				if (!Editable(i))
					return false;
			}
			return true;
		}

		private bool Editable(int i)
		{
			return okay == null || okay[i];
		}

		private bool InsideWord(int pos)
		{
			return pos > 0 && pos < text.Length && char.IsLetterOrDigit(text[pos - 1]) && char.IsLetterOrDigit(text[pos]);
		}
	}
}
