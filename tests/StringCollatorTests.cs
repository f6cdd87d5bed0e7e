using System;
using System.Collections.Generic;
using PtxUtils;
using Xunit;

namespace Tests
{
	public class StringCollatorTests
	{
		// Two levels: the letter, then upper before lower case; "ch" is a letter of its own after "c".
		private static StringCollator MakeCollator()
		{
			var collator = new StringCollator(2);
			collator.AddEntry("A", 10, 1);
			collator.AddEntry("a", 10, 2);
			collator.AddEntry("B", 20, 1);
			collator.AddEntry("b", 20, 2);
			collator.AddEntry("C", 30, 1);
			collator.AddEntry("c", 30, 2);
			collator.AddEntry("CH", 40, 1);
			collator.AddEntry("Ch", 40, 2);
			collator.AddEntry("ch", 40, 3);
			collator.AddEntry("D", 50, 1);
			collator.AddEntry("d", 50, 2);
			return collator;
		}

		[Fact]
		public void Sort_UsesTheEntries()
		{
			var words = new List<string> { "da", "cha", "cz", "ca", "Ca", "ab" };
			words.Sort(MakeCollator());
			Assert.Equal(new[] { "ab", "Ca", "ca", "cz", "cha", "da" }, words);
		}

		[Fact]
		public void Compare_Rules()
		{
			var collator = MakeCollator();
			// The first level decides before the second.
			Assert.True(collator.Compare("Ab", "ac") < 0);
			Assert.True(collator.Compare("ab", "Ab") > 0);
			Assert.Equal(0, collator.Compare("ab", "ab"));
			// A prefix sorts first.
			Assert.True(collator.Compare("a", "ab") < 0);
			Assert.True(collator.Compare("ab", "a") > 0);

			// Ignored characters are removed before the entries are matched.
			collator.AddIgnore('-');
			Assert.Equal(0, collator.Compare("c-a", "ca"));
			Assert.Equal(0, collator.Compare("c-ha", "cha"));

			// A ligature without an entry of its own sorts as its letters; with one, as that entry.
			Assert.Equal(0, collator.Compare("dæ", "dae"));
			collator.AddEntry("œ", 60, 1);
			Assert.True(collator.Compare("œ", "oe") < 0);

			Assert.Throws<ArgumentException>(() => collator.AddEntry("e", 70));

			// More than three levels work with the default weights.
			collator = new StringCollator(4);
			Assert.True(collator.Compare("a b", "a c") < 0);
		}

		[Fact]
		public void GetIndexer_GivesTheFirstFormOfTheLetter()
		{
			var collator = MakeCollator();
			collator.AddIgnore('-');
			Assert.Equal("C", collator.GetIndexer("cat"));
			Assert.Equal("CH", collator.GetIndexer("chat"));
			Assert.Equal("CH", collator.GetIndexer("Chat"));
			Assert.Equal("CH", collator.GetIndexer("-chat"));
			Assert.Equal("z", collator.GetIndexer("zoo"));
			Assert.Equal("", collator.GetIndexer(""));
			Assert.Equal("", collator.GetIndexer("--"));
		}
	}
}
