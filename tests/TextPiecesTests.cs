/*
 * Tests the text helpers: the diff engine and its HTML wrapper, the rule learner that generalizes
 * spelling changes, the collator-based searcher, the tree dictionary, normalization and the
 * Unicode category lookup. Each test builds its own objects and only asserts on their outputs, so
 * nothing is shared between tests.
 */
using System.Globalization;
using System.Linq;
using PtxUtils;
using PtxUtils.Text;
using Xunit;

namespace Tests
{
	public class TextPiecesTests
	{
		[Fact]
		public void DiffEngine_GivesMaximalRunsOfAShortestEditScript()
		{
			// Each item is startA, startB, deletedA, insertedB: k is replaced at 0, e is replaced
			// at 4, and g is inserted at position 6 of both strings.
			var items = DiffEngine.Diff("kitten".ToCharArray(), "sitting".ToCharArray());
			Assert.Equal(new[] { "0 0 1 1", "4 4 1 1", "6 6 0 1" },
				items.Select(i => $"{i.StartA} {i.StartB} {i.deletedA} {i.insertedB}"));
			// Identical inputs yield no items.
			Assert.Empty(DiffEngine.Diff(new[] { "a", "b" }.ToList(), new[] { "a", "b" }.ToList()));
		}

		[Fact]
		public void StringHtmlDiff_WrapsRemovedAndAddedWords()
		{
			// Only the differing words are wrapped, in the first output as removed and in the
			// second as added.
			new StringHtmlDiff().Diff("the cat sat", "the dog sat", out var a, out var b);
			Assert.Contains("<span class=\"diffremove\">cat</span>", a);
			Assert.Contains("<span class=\"diffadd\">dog</span>", b);
		}

		[Fact]
		public void StringChangeRuleEngine_AppliesWhatItLearnt()
		{
			var engine = new StringChangeRuleEngine();
			engine.Train("colour", "color");
			engine.Train("honour", "honor");
			engine.Train("favour", "favor");
			engine.FinishTraining();
			// "labour" was never trained, so the drop of u before r has been generalized from the
			// examples.
			Assert.Equal("labor", engine.ApplyRules("labour"));
			Assert.Equal("honor", engine.ApplyRules("honour"));
			// The estimate solves the trained cases by the rules alone.
			Assert.Equal(1, engine.EstimateSuccessRate(), 6);
			// A filter that rejects every rule leaves nothing to apply, so the estimate falls to
			// 0.
			engine.FilterRules(rule => false);
			Assert.Equal(0, engine.EstimateSuccessRate());

			// A rule seen in one example is kept.
			engine = new StringChangeRuleEngine();
			engine.Train("colour", "color");
			engine.FinishTraining();
			Assert.Equal("honor", engine.ApplyRules("honour"));
		}

		[Fact]
		public void StringSearcher_FindsPrefixesOrWholeTexts()
		{
			// Items 1 and 3 share the text "cat", so a match returns both ids.
			StringSearcher<int> Make(SearchType type)
			{
				var searcher = new StringSearcher<int>(type, new StringCollator(1));
				searcher.Add(1, "cat");
				searcher.Add(2, "cab");
				searcher.Add(3, "cat");
				return searcher;
			}
			var contains = Make(SearchType.Contains);
			Assert.Equal(new[] { 1, 2, 3 }, contains.Search("ca").OrderBy(i => i));
			Assert.Equal(new[] { 1, 3 }, contains.Search("cat").OrderBy(i => i));
			// An empty query returns nothing, not every item.
			Assert.Empty(contains.Search(""));
			var exact = Make(SearchType.Exact);
			// Exact search needs the whole text, so a prefix finds nothing.
			Assert.Empty(exact.Search("ca"));
			Assert.Equal(new[] { 1, 3 }, exact.Search("cat").OrderBy(i => i));
		}

		[Fact]
		public void TreeDictionary_KeepsComparerOrderAndGivesInclusiveRanges()
		{
			// The comparer ignores case, so "A" and "a" are one key.
			var tree = new TreeDictionary<string, int>(System.StringComparer.OrdinalIgnoreCase);
			foreach (var key in new[] { "d", "b", "a", "c" })
				tree.Add(key, 1);
			// The indexer replaces the value of an existing key.
			tree["b"] = 2;
			// Both bounds are inclusive and matched under the comparer. Results come back in key
			// order.
			Assert.Equal(new[] { "b=2", "c=1", "d=1" }, tree.GetRange("B", "D").Select(e => e.Key + "=" + e.Value));
			// Reversed bounds give an empty range rather than an exception.
			Assert.Empty(tree.GetRange("c", "b"));
			Assert.Throws<System.ArgumentException>(() => tree.Add("A", 3));
			Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => tree["e"]);
		}

		[Fact]
		public void Normalize_FollowsTheProjectNormalization()
		{
			// NFC has é as one code point. NFD has e followed by combining U+0301.
			const string nfc = "caf\u00E9", nfd = "cafe\u0301";
			Assert.Equal(nfc, StringUtils.Normalize(nfd, ProjectNormalization.NFC, false));
			Assert.Equal(nfd, StringUtils.Normalize(nfc, ProjectNormalization.NFD, false));
			// Undefined leaves the text as it is, unless the flag is true, in which case NFC is
			// applied.
			Assert.Equal(nfd, StringUtils.Normalize(nfd, ProjectNormalization.Undefined, false));
			Assert.Equal(nfc, StringUtils.Normalize(nfd, ProjectNormalization.Undefined, true));
		}

		[Fact]
		public void UnicodeCategory_ComesFromTheShippedData()
		{
			Assert.Equal(UnicodeCategory.OtherLetter, '\u0C5D'.GetNonFrameworkDependentUnicodeCategory());
			// Code points above U+FFFF come back as OtherNotAssigned, U+1F600 included.
			Assert.Equal(UnicodeCategory.OtherNotAssigned, CharUnicodeInfoExtensions.GetNonFrameworkDependentUnicodeCategory(0x10000));
			Assert.Equal(UnicodeCategory.OtherNotAssigned, CharUnicodeInfoExtensions.GetNonFrameworkDependentUnicodeCategory(0x1F600));
			Assert.Equal("cafe", StringUtils.RemoveDiacritics("caf\u00E9"));
		}
	}
}
