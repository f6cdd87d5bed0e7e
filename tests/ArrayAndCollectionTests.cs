/*
 * Exercises the library's array helpers, the best-items sorter, CSS rule nesting and two
 * weak-reference collections, WeakMRUCache and WeakSet. The weak-reference tests build their
 * values on a separate thread and then force full garbage collections. That way only the
 * collections' own strong references decide which values survive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PtxUtils;
using PtxUtils.CSS;
using Xunit;

// WeakSet's own Contains and Count are under test, so xUnit's collection asserts would miss the point.
#pragma warning disable xUnit2013, xUnit2017

namespace Tests
{
	public class ArrayAndCollectionTests
	{
		[Fact]
		public void GenericEquals_ComparesLengthAndEveryItem()
		{
			Assert.True(ArrayUtils.Equals(new[] { "a", "b" }, new[] { "a", "b" }));
			Assert.False(ArrayUtils.Equals(new[] { "a", "b" }, new[] { "a", "c" }));
			Assert.False(ArrayUtils.Equals(new[] { "a", "b" }, new[] { "a", "b", "c" }));
			// The five-argument overload compares a range: two items from index 1 of the first
			// array against two from index 0 of the second. The differing trailing 9 lies outside
			// that range.
			Assert.True(ArrayUtils.Equals(new[] { 0, 1, 2 }, 1, new[] { 1, 2, 9 }, 0, 2));
		}

		[Fact]
		public void ByteEquals_ComparesWholeWordsAndTailBytes()
		{
			// The cases cover a same-reference call, equal copies, empty arrays, a change at index
			// 3, a change in the last byte and a shorter array. Together they reach both the
			// word-sized comparison and the leftover bytes that the test name refers to.
			var bytes = new byte[] { 1, 2, 3, 4, 5 };
			Assert.True(ArrayUtils.Equals(bytes, bytes));
			Assert.True(ArrayUtils.Equals(bytes, new byte[] { 1, 2, 3, 4, 5 }));
			Assert.True(ArrayUtils.Equals(new byte[0], new byte[0]));
			Assert.False(ArrayUtils.Equals(bytes, new byte[] { 1, 2, 3, 9, 5 }));
			Assert.False(ArrayUtils.Equals(bytes, new byte[] { 1, 2, 3, 4, 9 }));
			Assert.False(ArrayUtils.Equals(bytes, new byte[] { 1, 2, 3, 4 }));
		}

		[Fact]
		public void CalculateHashCode_DependsOnContent()
		{
			var bytes = new byte[] { 1, 2, 3, 4, 5 };
			Assert.Equal(bytes.CalculateHashCode(), new byte[] { 1, 2, 3, 4, 5 }.CalculateHashCode());
			Assert.NotEqual(bytes.CalculateHashCode(), new byte[] { 1, 2, 3, 4, 6 }.CalculateHashCode());
			Assert.NotEqual(bytes.CalculateHashCode(), new byte[] { 1, 2, 3, 5, 5 }.CalculateHashCode());
			// The empty array's hash is pinned to an exact value, so any change in how the hash is
			// computed shows up here.
			Assert.Equal(352654597, new byte[0].CalculateHashCode());
		}

		[Fact]
		public void Concat_JoinsArraysOrAppendsItem()
		{
			Assert.Equal(new[] { 1, 2, 3, 4 }, ArrayUtils.Concat(new[] { 1, 2 }, new int[0], new[] { 3, 4 }));
			Assert.Equal(new[] { 1, 2, 3 }, ArrayUtils.Concat(new[] { 1, 2 }, 3));
			Assert.Equal(new[] { 7 }, ArrayUtils.Concat(new int[0], 7));
		}

		[Fact]
		public void EnsureLength_TruncatesPadsOrReturnsSameArray()
		{
			var array = new[] { 1, 2, 3 };
			Assert.Same(array, array.EnsureLength(3));
			Assert.Equal(new[] { 1, 2 }, array.EnsureLength(2));
			// Growing pads with default(int), which is zero. Asking for the current length returns
			// the same instance rather than a copy.
			Assert.Equal(new[] { 1, 2, 3, 0, 0 }, array.EnsureLength(5));
		}

		[Fact]
		public void SubArray_CopiesRangeAndRejectsOutOfRange()
		{
			var array = new[] { 0, 1, 2, 3, 4 };
			Assert.Equal(new[] { 2, 3, 4 }, array.SubArray(2, 3));
			// A zero-length range starting exactly at the array's end is allowed and yields an
			// empty array. A range running past the end, or starting below zero, throws.
			Assert.Empty(array.SubArray(5, 0));
			Assert.Throws<ArgumentOutOfRangeException>(() => array.SubArray(2, 4));
			Assert.Throws<ArgumentOutOfRangeException>(() => array.SubArray(-1, 1));
		}

		[Fact]
		public void BestItemsSorter_KeepsBestItemsBestFirst()
		{
			// With capacity 3, feeding six values leaves only the three largest, ordered largest
			// first: 9, 7, 5.
			var sorter = new BestItemsSorter<int>(3);
			foreach (int i in new[] { 5, 1, 9, 3, 7, 2 })
				sorter.AddIfBetter(i);
			Assert.Equal(new[] { 9, 7, 5 }, sorter.BestItems);
		}

		[Fact]
		public void NestAllRules_PrefixesSelectorsButNotAtRules()
		{
			string css = "p { color: red; }\n@font-face { font-family: X; }\n.note{margin:0}";
			// Blank lines are filtered out so that only the rules are compared. Each ordinary rule
			// gains the scope selector and a space in front, while the @font-face rule stays as it
			// was.
			var lines = CssTransform.NestAllRules(css, "div.ed").Split('\n').Where(l => l != "");
			Assert.Equal(new[] { "div.ed p { color: red; }", "@font-face { font-family: X; }", "div.ed .note{margin:0}" },
				lines);
		}

		[Fact]
		public void WeakMRUCache_MakesValueOnceThenServesIt()
		{
			// Capacity 2. The factory runs only on the first Get. Later Gets return the cached
			// instance, even when the factory passed is null.
			var cache = new WeakMRUCache<string, object>(2);
			int made = 0;
			var value = cache.Get("k", k => { made++; return new object(); });
			Assert.Same(value, cache.Get("k", k => { made++; return new object(); }));
			Assert.Same(value, cache.Get("k", null));
			Assert.Equal(1, made);
		}

		[Fact]
		public void WeakMRUCache_DropsLeastRecentlyUsedFromStrongList()
		{
			var cache = new WeakMRUCache<string, object>(2);
			var made = new List<string>();
			Func<string, object> make = k => { made.Add(k); return new object(); };
			// Values are made on another thread so that no stack slot of this one keeps them alive.
			OnNewThread(() =>
			{
				// The access order a, b, a, c leaves c and a as the two most recently used. That
				// pushes b out of the strong list, so its value is held only weakly.
				cache.Get("a", make);
				cache.Get("b", make);
				cache.Get("a", make);
				cache.Get("c", make);
			});
			// After collection b's value is gone while a and c live on through the strong list, so
			// the second pass rebuilds only b.
			CollectGarbage();
			made.Clear();
			cache.Get("a", make);
			cache.Get("c", make);
			cache.Get("b", make);
			Assert.Equal(new[] { "b" }, made);
		}

		[Fact]
		public void WeakMRUCache_RemoveKeyForgetsValue()
		{
			var cache = new WeakMRUCache<string, object>(2);
			var first = cache.Get("k", k => new object());
			// After RemoveKey the factory must run again, and the new value then becomes the
			// cached one.
			cache.RemoveKey("k");
			var second = cache.Get("k", k => new object());
			Assert.NotSame(first, second);
			Assert.Same(second, cache.Get("k", null));
		}

		[Fact]
		public void WeakMRUCache_RefusesReentrantGetForSameKey()
		{
			var cache = new WeakMRUCache<string, string>(5);
			// A factory that calls Get for its own key makes the call throw
			// InvalidOperationException. Afterwards x is still usable, and a Get for a different
			// key nested inside a factory works and caches its value.
			Assert.Throws<InvalidOperationException>(() => cache.Get("x", k => cache.Get("x", k2 => "inner")));
			Assert.Equal("fine", cache.Get("x", k => "fine"));
			Assert.Equal("outer inner", cache.Get("y", k => "outer " + cache.Get("z", k2 => "inner")));
			Assert.Equal("inner", cache.Get("z", null));
			// The default key is an ordinary key.
			Assert.Equal("zero", new WeakMRUCache<int, string>(5).Get(0, k => "zero"));
		}

		[Fact]
		public void WeakSet_AddContainsRemove()
		{
			var set = new WeakSet<string>();
			// new string gives a distinct instance, so the later Contains check with another new
			// string shows that membership goes by equality, not by reference.
			string a = new string('a', 3);
			set.Add(a);
			set.Add("bee");
			Assert.True(set.Contains(a));
			Assert.True(set.Contains(new string('a', 3)));
			Assert.False(set.Contains("other"));
			Assert.True(set.Remove(a));
			Assert.False(set.Contains(a));
			Assert.False(set.Remove(a));
			// Enumerating the set yields only the remaining live item.
			Assert.Equal(new[] { "bee" }, set);
		}

		[Fact]
		public void WeakSet_CleanUpReferencesDropsCollectedItems()
		{
			var set = new WeakSet<object>();
			var kept = new object();
			set.Add(kept);
			// The second object is added from another thread so that no local keeps it alive.
			// After collection Count still reports 2 until CleanUpReferences prunes the dead
			// entry.
			OnNewThread(() => set.Add(new object()));
			CollectGarbage();
			Assert.Equal(2, set.Count);
			set.CleanUpReferences();
			Assert.Same(kept, set.Single());
			Assert.Equal(1, set.Count);
		}

		/// <summary>
		/// Runs the action on a new thread and blocks until that thread finishes.
		/// </summary>
		private static void OnNewThread(ThreadStart action)
		{
			var thread = new Thread(action);
			thread.Start();
			thread.Join();
		}

		/// <summary>
		/// Collects, lets pending finalizers run, then collects again so that objects released by
		/// finalizers are reclaimed too.
		/// </summary>
		private static void CollectGarbage()
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
		}
	}
}
