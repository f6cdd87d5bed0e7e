/*
 * Tests the library's file helpers against a fresh temporary folder created for each test and
 * deleted with its content afterwards. Write creates a file together with its folders. Names lists
 * a tree as sorted "relative/path=content" strings, so a whole directory can be compared in one
 * assertion.
 */
using System;
using System.IO;
using System.Linq;
using PtxUtils;
using PtxUtils.Files;
using Xunit;

namespace Tests
{
	public class FilesTests : IDisposable
	{
		private readonly string root = Path.Combine(Path.GetTempPath(), "FilesTests-" + Guid.NewGuid());

		public FilesTests()
		{
			Directory.CreateDirectory(root);
		}

		public void Dispose()
		{
			Directory.Delete(root, true);
		}

		private string Write(string relativePath, string content = "x")
		{
			string path = Path.Combine(root, relativePath);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, content);
			return path;
		}

		private string[] Names(string folder)
		{
			// Separators are normalized to '/' and sorting is ordinal, so the expected arrays do
			// not depend on platform or culture.
			return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
				.Select(f => f.Substring(folder.Length + 1).Replace('\\', '/') + "=" + File.ReadAllText(f))
				.OrderBy(f => f, StringComparer.Ordinal).ToArray();
		}

		[Fact]
		public void CopyDirectory_CopiesNestedFolders()
		{
			Write("src/a.txt", "A");
			Write("src/sub/b.txt", "B");
			Write("src/sub/deeper/c.txt", "C");
			// dest already holds an a.txt, and the result shows it replaced by the source's
			// version. A missing source throws DirectoryNotFoundException.
			Write("dest/a.txt", "old");
			CopyDirectory.Copy(Path.Combine(root, "src"), Path.Combine(root, "dest"));
			Assert.Equal(new[] { "a.txt=A", "sub/b.txt=B", "sub/deeper/c.txt=C" }, Names(Path.Combine(root, "dest")));
			Assert.Throws<DirectoryNotFoundException>(() => CopyDirectory.Copy(Path.Combine(root, "none"), Path.Combine(root, "d2")));
		}

		[Fact]
		public void Move_MovesFolderWithContent()
		{
			Write("src/a.txt", "A");
			Write("src/sub/b.txt", "B");
			// Move is an extension on the path string, and afterwards the source folder no longer
			// exists.
			Path.Combine(root, "src").Move(Path.Combine(root, "moved"));
			Assert.False(Directory.Exists(Path.Combine(root, "src")));
			Assert.Equal(new[] { "a.txt=A", "sub/b.txt=B" }, Names(Path.Combine(root, "moved")));
		}

		[Fact]
		public void GetFiles_MatchesOnlyTheWholeExtension()
		{
			foreach (var name in new[] { "one.mp3", "two.mp4", "three.mp3x", "four.mp3" })
				Write(name);
			Func<string, string[]> get = pattern => DirectoryExtensions.GetFiles(root, pattern)
				.Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
			// The three-letter extension pattern must not pick up three.mp3x, so the helper has to
			// compare the whole extension.
			Assert.Equal(new[] { "four.mp3", "one.mp3" }, get("*.mp3"));
			Assert.Equal(new[] { "two.mp4" }, get("two.*"));
			Assert.Equal(new[] { "one.mp3" }, get("one.mp3"));
		}

		[Fact]
		public void SearchFiles_GoesDownToTheGivenDepth()
		{
			Write("a.txt");
			Write("a.dat");
			Write("s1/b.txt");
			Write("s1/s2/c.txt");
			var dir = new DirectoryInfo(root);
			// Depth 0 searches the folder alone, and each extra level reaches one folder further
			// down. A depth beyond the tree's height simply finds everything, and a negative depth
			// throws.
			Func<int, string[]> search = depth => dir.SearchFiles("*.txt", depth).Select(f => f.Name).OrderBy(n => n).ToArray();
			Assert.Equal(new[] { "a.txt" }, search(0));
			Assert.Equal(new[] { "a.txt", "b.txt" }, search(1));
			Assert.Equal(new[] { "a.txt", "b.txt", "c.txt" }, search(5));
			Assert.Throws<ArgumentOutOfRangeException>(() => dir.SearchFiles("*.txt", -1));
		}

		[Fact]
		public void ReadAllBytesShared_ReadsFileOpenForWriting()
		{
			string path = Path.Combine(root, "log.bin");
			// The writer keeps the file open with FileShare.ReadWrite, yet ReadAllBytesShared
			// still reads the flushed bytes.
			using (var writer = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
			{
				writer.Write(new byte[] { 1, 2, 3 }, 0, 3);
				writer.Flush();
				Assert.Equal(new byte[] { 1, 2, 3 }, FileExtensions.ReadAllBytesShared(path));
			}
		}

		[Fact]
		public void WriteFileCreatingBackup_WritesNewAndKeepsOldAsBak()
		{
			string path = Write("data.txt", "old");
			// The .BAK file keeps the old content, and the count of two shows that no other file
			// is left behind.
			BackupFileUtils.WriteFileCreatingBackup(path, p => File.WriteAllText(p, "new"));
			Assert.Equal("new", File.ReadAllText(path));
			Assert.Equal("old", File.ReadAllText(path + ".BAK"));
			Assert.Equal(2, Directory.GetFiles(root).Length);
		}

		[Fact]
		public void WriteFileCreatingBackup_FailedWriteLeavesOldFile()
		{
			string path = Write("data.txt", "old");
			// A write that throws IOException surfaces as FileWriteException. A validation
			// callback that throws has its own exception passed through. In both cases the old
			// file is untouched and it is the only file left.
			Assert.Throws<FileWriteException>(() => BackupFileUtils.WriteFileCreatingBackup(path, p =>
			{
				File.WriteAllText(p, "partial");
				throw new IOException("disk full");
			}));
			Assert.Throws<InvalidOperationException>(() => BackupFileUtils.WriteFileCreatingBackup(path,
				p => File.WriteAllText(p, "new"), p => throw new InvalidOperationException("bad content")));
			Assert.Equal("old", File.ReadAllText(path));
			Assert.Equal(new[] { path }, Directory.GetFiles(root));
		}
	}
}
