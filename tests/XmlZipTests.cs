/*
 * Tests the XElement and navigator helpers, the parallel deserializer, and the zip extraction and
 * locking readers built on Ionic.Zip. xunit makes a new instance for each test, so each test gets
 * its own folder under temp, which Dispose deletes. MakeZip writes test.zip into that folder, and
 * each entry's content is <e>name</e>. OtherThreadCanLock tries the zip object's monitor from a
 * second thread, which is how the tests show that each reader holds the lock until it is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Ionic.Zip;
using PtxUtils.Xml;
using PtxUtils.Zip;
using Xunit;

namespace Tests
{
	public class XmlZipTests : IDisposable
	{
		private readonly string root = Path.Combine(Path.GetTempPath(), "XmlZipTests-" + Guid.NewGuid());

		public XmlZipTests()
		{
			Directory.CreateDirectory(root);
		}

		public void Dispose()
		{
			Directory.Delete(root, true);
		}

		[Fact]
		public void XElementExtensions_GetAndRename()
		{
			var element = XElement.Parse("<old a=\"1\">text</old>");
			Assert.Equal("1", element.GetAttribute("a"));
			// A missing attribute gives "" unless a default is passed.
			Assert.Equal("", element.GetAttribute("b"));
			Assert.Equal("none", element.GetAttribute("b", "none"));

			// RenameElement returns a new element, and the original keeps its name (next
			// assertion).
			var renamed = element.RenameElement("new");
			Assert.Equal("<new a=\"1\">text</new>", renamed.ToString());
			Assert.Equal("old", element.Name.LocalName);
			// Mixed content, both text and child elements, is carried over.
			Assert.Equal("<new>a<b>c</b></new>", XElement.Parse("<old>a<b>c</b></old>").RenameElement("new").ToString(SaveOptions.DisableFormatting));

			var attribute = element.Attribute("a").RenameAttribute("b");
			Assert.Equal("b", attribute.Name.LocalName);
			Assert.Equal("1", attribute.Value);
		}

		[Fact]
		public void DeleteChildren_RemovesChildElementsOnly()
		{
			var doc = new XmlDocument();
			doc.LoadXml("<r><a/>text<b><c/></b></r>");
			var navigator = doc.CreateNavigator();
			navigator.MoveToFirstChild();
			// The navigator is first moved onto the root element. Only its child elements go, and
			// the text node stays.
			navigator.DeleteChildren();
			Assert.Equal("<r>text</r>", doc.OuterXml);
		}

		public class Entry
		{
			public string Name;
		}

		public class Header
		{
			public string Title;
		}

		public class Book
		{
			public List<Entry> Entries;
			public Header Header;
			public int Count;
		}

		[Fact]
		public void XmlParallelDeserializer_AppliesEachKindOfRule()
		{
			var deserializer = new XmlParallelDeserializer<Book>();
			// The parallel rule collects every entry element, even when they are not adjacent, and
			// passes them in document order in one call. The other two rules each receive one
			// value.
			deserializer.AddParallelDeserializingRule<Entry>("entry", (b, values) => b.Entries = values.Cast<Entry>().ToList());
			deserializer.AddDeserializingRule<Header>("header", (b, value) => b.Header = (Header)value);
			deserializer.AddSimpleRule<int>("count", (b, value) => b.Count = (int)value);
			// No white space between the elements: each rule must leave the reader on the next one.
			var book = deserializer.FromXmlString(string.Concat("<book>", "<header><Title>T</Title></header>",
				"<entry><Name>one</Name></entry>", "<count>3</count>", "<entry><Name>two</Name></entry>",
				"<entry><Name>three</Name></entry>", "</book>"));
			Assert.Equal(new[] { "one", "two", "three" }, book.Entries.Select(e => e.Name));
			Assert.Equal("T", book.Header.Title);
			Assert.Equal(3, book.Count);
			// an element that does not occur is skipped
			book = deserializer.FromXmlString("<book><count>1</count></book>");
			// With no entry element, the setter is never called and Entries stays null.
			Assert.Null(book.Entries);
			Assert.Equal(1, book.Count);
		}

		private string MakeZip(params string[] names)
		{
			// Every call writes the same path, so a later zip replaces an earlier one.
			string path = Path.Combine(root, "test.zip");
			using (var zip = new ZipFile())
			{
				foreach (var name in names)
					zip.AddEntry(name, Encoding.UTF8.GetBytes("<e>" + name + "</e>"));
				zip.Save(path);
			}
			return path;
		}

		[Fact]
		public void ExtractAll_ExtractsMatchingEntries()
		{
			string outDir = Path.Combine(root, "out");
			using (var zip = ZipFile.Read(MakeZip("a.txt", "sub/b.txt", "c.dat")))
			{
				// The result is true when at least one entry matched and false when none did.
				// Folders inside entry names are created under the target.
				Assert.True(zip.ExtractAll(name => name.EndsWith(".txt"), outDir));
				Assert.False(zip.ExtractAll(name => name.EndsWith(".none"), outDir));
			}
			Assert.Equal("<e>sub/b.txt</e>", File.ReadAllText(Path.Combine(outDir, "sub", "b.txt")));
			// c.dat is filtered out, and b.txt went into its sub folder.
			Assert.Equal(new[] { "a.txt" }, Directory.GetFiles(outDir).Select(Path.GetFileName));
		}

		[Fact]
		public void ExtractAll_RefusesEntryOutsideTarget()
		{
			string outDir = Path.Combine(root, "out");
			using (var zip = ZipFile.Read(MakeZip("../x.txt")))
				Assert.Throws<InvalidDataException>(() => zip.ExtractAll(name => true, outDir));
			Assert.False(File.Exists(Path.Combine(root, "x.txt")));
		}

		/// <summary>
		/// Monitor locks are reentrant for the owning thread, so only a second thread can tell
		/// whether the lock is held. Join makes sure the flag is read after that thread has
		/// finished.
		/// </summary>
		private static bool OtherThreadCanLock(object lockObject)
		{
			bool locked = false;
			var thread = new Thread(() =>
			{
				if (Monitor.TryEnter(lockObject))
				{
					locked = true;
					Monitor.Exit(lockObject);
				}
			});
			thread.Start();
			thread.Join();
			return locked;
		}

		[Fact]
		public void LockingReaders_HoldZipLockUntilDisposed()
		{
			using (var zip = ZipFile.Read(MakeZip("a.txt")))
			{
				using (var reader = new LockingStreamReader(zip, zip["a.txt"], Encoding.UTF8))
				{
					Assert.False(OtherThreadCanLock(zip));
					Assert.Equal("<e>a.txt</e>", reader.ReadToEnd());
				}
				// Disposing the reader releases the lock.
				Assert.True(OtherThreadCanLock(zip));

				using (var reader = new LockingBinaryReader(zip, zip["a.txt"]))
				{
					Assert.False(OtherThreadCanLock(zip));
					Assert.Equal(Encoding.UTF8.GetBytes("<e>"), reader.ReadBytes(3));
				}
				Assert.True(OtherThreadCanLock(zip));

				using (var reader = new LockingXmlReader(zip, zip["a.txt"]))
				{
					Assert.False(OtherThreadCanLock(zip));
					// MoveToContent skips to the root element so that its content can be read.
					reader.MoveToContent();
					Assert.Equal("a.txt", reader.ReadElementContentAsString());
				}
				Assert.True(OtherThreadCanLock(zip));
			}
		}
	}
}
